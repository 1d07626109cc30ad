using System.Drawing;

namespace TALDANEX.Entities.Styles
{
    /// <summary>
    /// The style a feature or geometry is drawn in.
    /// </summary>
    public class Style
    {
        private Color m_Color;

        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        public Color Color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }
}
