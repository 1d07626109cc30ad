/*
 * Runs a local-data round trip from start to finish. It appends one Feature per command-line ID
 * under the "map" subfolder of FOLDER, giving only the first a red style, then appends a blue
 * three-point line and a MeasureLength. It then loads the features through a LocalDataStore and
 * prints the geometries and measures read back. Last, it removes the first feature, lists the
 * .feature files left and clears FOLDER, and Clear comes last because every earlier step reads or
 * writes inside FOLDER.
 */
using System;
using System.Drawing;
using System.IO;
using TALDANEX.Entities.FeatureEntity;
using TALDANEX.Entities.Geometries;
using TALDANEX.Entities.Styles;
using TALDANEX.Map.Elements;
using TALDANEX.Map.LocalDataStore;
using TALDANEX.Serialize.LocalDataSerialize;

namespace TALDANEX.Example
{
    /// <summary>
    /// Saves features, a drawn line and a measured length into a folder, reads them back, removes and clears.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Usage: Example.exe FOLDER ID [ID ...]
        /// </summary>
        public static int Main(string[] args)
        {
            // A folder plus at least one ID is required, so the loop below always sets first,
            // which ReMove and the message after it dereference.
            if (args.Length < 2)
            {
                Console.WriteLine("usage: Example.exe FOLDER ID [ID ...]");
                return 1;
            }
            // Resolving to an absolute path keeps the serializer, the store and Clear all pointing
            // at the same folder whatever the working directory is.
            string folder = Path.GetFullPath(args[0]);
            // Every Append and Read below uses this subfolder name, and the store and file listing
            // combine it with folder, so all of them must agree.
            const string path = "map";
            LocalDataSerialize serialize = new LocalDataSerialize(folder);

            Feature first = null;
            for (int i = 1; i < args.Length; i++)
            {
                Feature feature = new Feature();
                feature.ObjectID = args[i];
                // Only the first ID gets a style; later features use the overload without one.
                if (first == null)
                {
                    first = feature;
                    Style style = new Style();
                    style.Color = Color.Red;
                    serialize.Append(path, feature, style);
                }
                else
                {
                    serialize.Append(path, feature);
                }
            }
            Geometry geometry = new Geometry();
            geometry.Points.AddRange(new[] { new PointF(0f, 0f), new PointF(10f, 5f), new PointF(20f, 0f) });
            Style lineStyle = new Style();
            lineStyle.Color = Color.Blue;
            serialize.Append(path, geometry, lineStyle);
            serialize.Append(path, new MeasureLength());

            // The store is opened on folder\map, the place the program lists .feature files from
            // after the appends made under path.
            LocalDataStore store = new LocalDataStore(Path.Combine(folder, path));
            // The handler is attached before Load because the features arrive through this event
            // during the call.
            store.FeaturesLoaded += delegate(Features features)
            {
                foreach (Feature feature in features)
                {
                    Console.WriteLine("loaded feature " + feature.ObjectID);
                }
            };
            store.Load(EventArgs.Empty);

            Geometry[] geometries;
            Style[] styles;
            serialize.ReadGeometrys(path, out geometries, out styles);
            // styles is indexed in step with geometries; the only geometry appended carries a
            // style, so styles[i] is set here.
            for (int i = 0; i < geometries.Length; i++)
            {
                Console.Write("geometry");
                foreach (PointF point in geometries[i].Points)
                {
                    Console.Write(" (" + point.X + "," + point.Y + ")");
                }
                // ToArgb packs alpha, red, green and blue into one int, so blue prints as
                // FF0000FF.
                Console.WriteLine(" colour #" + styles[i].Color.ToArgb().ToString("X8"));
            }
            MeasureLength[] measures;
            serialize.ReadMeasureLength(path, out measures);
            foreach (MeasureLength measure in measures)
            {
                Console.WriteLine("measure length " + measure.ID);
            }

            serialize.ReMove(path, first);
            Console.WriteLine("removed " + first.ObjectID + "; feature files left:");
            foreach (string file in Directory.GetFiles(Path.Combine(folder, path), "*.feature"))
            {
                Console.WriteLine("  " + Path.GetFileName(file));
            }

            serialize.Clear(folder);
            Console.WriteLine("cleared " + folder);
            return 0;
        }
    }
}
