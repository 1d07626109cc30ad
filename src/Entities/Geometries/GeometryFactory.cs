using System.Drawing;
using System.IO;

namespace TALDANEX.Entities.Geometries
{
    /// <summary>
    /// Writes and reads geometries.
    /// </summary>
    public class GeometryFactory
    {
        /// <summary>
        /// Writes the vertex count, then each vertex's X and Y.
        /// </summary>
        public void SaveGeometry(Stream stream, Geometry geometry)
        {
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(geometry.Points.Count);
            foreach (PointF point in geometry.Points)
            {
                writer.Write(point.X);
                writer.Write(point.Y);
            }
            writer.Flush();
        }

        /// <summary>
        /// Reads the vertices back into a new geometry.
        /// </summary>
        public Geometry LoadGeometry(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            Geometry geometry = new Geometry();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                float x = reader.ReadSingle();
                geometry.Points.Add(new PointF(x, reader.ReadSingle()));
            }
            return geometry;
        }
    }
}
