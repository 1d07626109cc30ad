/*
 * Tests LocalDataSerialize and LocalDataStore, one job per test, each against its own temporary
 * folder. xUnit builds a new instance for every test, so each test gets a fresh GUID folder, and
 * Dispose deletes that folder afterwards. The tests append features, geometries and measures with
 * or without styles, then read them back, remove them, clear them or load them through the store.
 * Two tests plant foreign or malformed files and check that they come back as null entries and
 * that no object of another type is made. Results are sorted or located by ID so that no check
 * relies on the order in which files are read.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using TALDANEX.Entities.FeatureEntity;
using TALDANEX.Entities.Geometries;
using TALDANEX.Entities.Styles;
using TALDANEX.Map.Elements;
using TALDANEX.Map.LocalDataStore;
using TALDANEX.Serialize.LocalDataSerialize;
using Xunit;

namespace TALDANEX.Tests
{
    /// <summary>
    /// One test a job of LocalDataSerialize and LocalDataStore, each in its own folder.
    /// </summary>
    public class LocalDataSerializeTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so the folder name is unique per
        /// test instance and free of separators.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "ld-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // ClearDeletesTheFolder has already removed the folder, and Directory.Delete throws on
            // a missing path, hence the check.
            if (Directory.Exists(m_Folder))
            {
                // Recursive deletion is needed because appends create subfolders holding files.
                Directory.Delete(m_Folder, true);
            }
        }

        private static Feature NewFeature(string id)
        {
            Feature feature = new Feature();
            feature.ObjectID = id;
            return feature;
        }

        private static Style NewStyle(Color color)
        {
            Style style = new Style();
            style.Color = color;
            return style;
        }

        [Serializable]
        private class NotAMeasure
        {
            /// <summary>
            /// This static flag records whether any instance was ever rebuilt; it is set only by
            /// the callback below.
            /// </summary>
            public static bool Made;

            /// <summary>
            /// BinaryFormatter calls an OnDeserialized method once it has rebuilt an instance, so
            /// Made turns true only if the reader deserializes the foreign file.
            /// </summary>
            [OnDeserialized]
            private void Deserialized(StreamingContext context)
            {
                Made = true;
            }
        }

        [Fact]
        public void ReadFeaturesGivesBackFeaturesWithTheirStyles()
        {
            LocalDataSerialize serialize = new LocalDataSerialize(m_Folder);
            // the folder's name holds "feature": only the file's extension is swapped for ".style"
            serialize.Append("features", NewFeature("A1"), NewStyle(Color.Red));
            serialize.Append("features", NewFeature("B2"));

            Feature[] features;
            Style[] styles;
            serialize.ReadFeatures("features", out features, out styles);

            Assert.Equal(new[] { "A1", "B2" }, features.Select(f => f.ObjectID).OrderBy(id => id));
            // With two results, 1 - a1 is the index of B2, whichever order the files were read in.
            int a1 = Array.FindIndex(features, f => f.ObjectID == "A1");
            Assert.Equal(Color.Red.ToArgb(), styles[a1].Color.ToArgb());
            // B2 was appended without a style, so its slot in the parallel styles array is
            // expected to be null.
            Assert.Null(styles[1 - a1]);
        }

        [Fact]
        public void ReadGeometrysGivesBackPointsAndStyle()
        {
            LocalDataSerialize serialize = new LocalDataSerialize(m_Folder);
            Geometry geometry = new Geometry();
            // The points mix negative and fractional coordinates, and the list is compared element
            // by element after the read.
            geometry.Points.AddRange(new[] { new PointF(1.5f, 2f), new PointF(-3f, 4.25f), new PointF(5f, 6f) });
            serialize.Append("geometry", geometry, NewStyle(Color.Blue));

            Geometry[] geometries;
            Style[] styles;
            serialize.ReadGeometrys("geometry", out geometries, out styles);

            Assert.Single(geometries);
            Assert.Equal(geometry.Points, geometries[0].Points);
            Assert.Equal(Color.Blue.ToArgb(), styles[0].Color.ToArgb());
        }

        [Fact]
        public void ReadMeasureLengthGivesBackTheAppendedOne()
        {
            LocalDataSerialize serialize = new LocalDataSerialize(m_Folder);
            MeasureLength measure = new MeasureLength();
            serialize.Append("map", measure);
            // a file of another type is not made into an object
            using (FileStream other = File.Create(Path.Combine(m_Folder, "map", "other.MeasureLength")))
            {
                new BinaryFormatter().Serialize(other, new NotAMeasure());
            }

            MeasureLength[] read;
            serialize.ReadMeasureLength("map", out read);

            // The measure was built with no ID, so this expects Append to assign one.
            Assert.False(string.IsNullOrEmpty(measure.ID));
            // Exactly one non-null entry is expected; the foreign-type file may yield a null slot
            // but not a second object.
            Assert.Equal(measure.ID, Assert.Single(read, m => m != null).ID);
            Assert.False(NotAMeasure.Made);
        }

        [Fact]
        public void ReMoveDeletesTheFilesOfAFeatureAndAMeasureLength()
        {
            LocalDataSerialize serialize = new LocalDataSerialize(m_Folder);
            Feature feature = NewFeature("A1");
            MeasureLength measure = new MeasureLength();
            serialize.Append("map", feature, NewStyle(Color.Red));
            serialize.Append("map", measure);

            // Both the feature's and the measure's files, including the feature's style file, are
            // expected to go.
            serialize.ReMove("map", feature);
            serialize.ReMove("map", measure);

            Assert.Empty(Directory.GetFiles(Path.Combine(m_Folder, "map")));
        }

        [Fact]
        public void ClearDeletesTheFolder()
        {
            LocalDataSerialize serialize = new LocalDataSerialize(m_Folder);
            serialize.Append("map", NewFeature("A1"));

            // The root folder is passed, not a subfolder, so the whole tree is expected to vanish.
            serialize.Clear(m_Folder);

            Assert.False(Directory.Exists(m_Folder));
        }

        [Fact]
        public void StoreLoadRaisesFeaturesLoadedWithTheSavedFeatures()
        {
            LocalDataSerialize serialize = new LocalDataSerialize(m_Folder);
            // An empty subfolder name puts the files directly in m_Folder, which is where the
            // store below is opened.
            serialize.Append(string.Empty, NewFeature("A1"), NewStyle(Color.Red));
            serialize.Append(string.Empty, NewFeature("B2"));
            LocalDataStore store = new LocalDataStore(m_Folder);
            Features loaded = null;
            store.FeaturesLoaded += delegate(Features features) { loaded = features; };

            store.Load(EventArgs.Empty);

            Assert.Equal(new[] { "A1", "B2" }, loaded.Select(f => f.ObjectID).OrderBy(id => id));
        }

        [Fact]
        public void UnreadableFilesReadBackAsNull()
        {
            LocalDataSerialize serialize = new LocalDataSerialize(m_Folder);
            string map = Path.Combine(m_Folder, "map");
            Directory.CreateDirectory(map);
            // a header of version 2.0 is not read
            File.WriteAllBytes(Path.Combine(map, "V2.feature"), BitConverter.GetBytes(2).Concat(BitConverter.GetBytes(0)).ToArray());
            // saving again with a null style leaves a style file of the header alone
            serialize.Append("map", NewFeature("N1"), NewStyle(Color.Red));
            // The same ID is appended twice, so it is expected to leave one feature file, now
            // without a style.
            serialize.Append("map", NewFeature("N1"), null);
            // Plain text is not BinaryFormatter data, so this file cannot be deserialized.
            File.WriteAllText(Path.Combine(map, "bad.MeasureLength"), "not serialized");

            Feature[] features;
            Style[] styles;
            serialize.ReadFeatures("map", out features, out styles);
            MeasureLength[] measures;
            serialize.ReadMeasureLength("map", out measures);

            // Two entries are expected: the planted V2 file and the single N1 file.
            Assert.Equal(2, features.Length);
            // The null check is needed because the unreadable entry sits in the same array.
            int n1 = Array.FindIndex(features, f => f != null && f.ObjectID == "N1");
            Assert.Null(features[1 - n1]);
            // The red style from the first append is expected to be gone after the null-style
            // append.
            Assert.Null(styles[n1]);
            // The malformed measure file yields one null entry.
            Assert.Null(Assert.Single(measures));
        }
    }
}
