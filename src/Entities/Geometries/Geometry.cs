using System.Collections.Generic;
using System.Drawing;

namespace TALDANEX.Entities.Geometries
{
    /// <summary>
    /// A drawn line.
    /// </summary>
    public class Geometry
    {
        private List<PointF> m_Points = new List<PointF>();

        /// <summary>
        /// Gets the vertices.
        /// </summary>
        public List<PointF> Points
        {
            get { return m_Points; }
        }
    }
}
