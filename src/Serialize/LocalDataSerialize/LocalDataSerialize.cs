/*
 * Stores map features, free geometries, their styles and length measurements as one file per
 * object under a base directory, and reads them back. Feature and geometry files start with an
 * 8-byte header, the major and minor numbers of the version field, followed by the object's own
 * stream format; style files carry the same header before StyleFactory's data. A feature's style
 * file shares its ObjectID stem, and a geometry's shares its generated Guid, which is how the read
 * methods pair them by changing the extension. MeasureLength objects go through BinaryFormatter
 * instead, and reading them back is limited to that one type by a binder. ReMove deletes the files
 * of one feature or measure, and Clear deletes a whole directory.
 */
using System;
using TALDANEX.Entities.FeatureEntity;
using TALDANEX.Entities.Styles;
using System.IO;
using TALDANEX.Entities.Geometries;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using TALDANEX.Map.Elements;

namespace TALDANEX.Serialize.LocalDataSerialize
{
    /// <summary>
    /// Each public method works in the sub directory that its path argument names under
    /// BaseDirectory, except Clear, which takes a full path.
    /// </summary>
    public class LocalDataSerialize 
    {
        String m_BaseDirectory;
        /// <summary>
        /// Written as two 4-byte integers at the start of each feature, geometry and style file;
        /// the feature and geometry readers skip a file whose header differs from it, leaving its
        /// slot null.
        /// </summary>
        private Version version = new Version(1, 0);
        public LocalDataSerialize()
        { }
        public LocalDataSerialize(String baseDirectory)
        {
            m_BaseDirectory = baseDirectory;
        }

        /// <summary>
        /// Gets or sets the base directory.
        /// </summary>
        /// <value>The base directory.</value>
        public String BaseDirectory
        {
            get { return m_BaseDirectory; }
            set { m_BaseDirectory = value; }
        }
        private FileStream CreateFile(string rootDirectory, string fileName)
        {
            // Creating the folder on demand lets callers append into a sub path that does not
            // exist yet.
            if (!Directory.Exists(rootDirectory))
            {
                Directory.CreateDirectory(rootDirectory);
            }
            string full = System.IO.Path.Combine(rootDirectory, fileName);
            // FileMode.Create truncates an existing file, so appending an object whose file name
            // is already on disk replaces the old file instead of adding a second one.
            FileStream fsOut = new FileStream(full, FileMode.Create, FileAccess.ReadWrite);
            return fsOut;
        }
        // 要素の文件化
        /// <summary>
        /// Appends the specified feature.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="feature">The feature.</param>
        public void Append(String path, Feature feature)
        {
            // Naming the file after ObjectID is what lets ReMove and the style pairing in
            // ReadFeatures find it again from the feature alone.
            string featureFileName = feature.ObjectID + ".feature";
            string rootDirectory = System.IO.Path.Combine(m_BaseDirectory, path);
            FileStream fsOut = CreateFile(rootDirectory, featureFileName);
            BinaryWriter binaryW = new BinaryWriter(fsOut);
            // BinaryWriter writes each int as 4 little-endian bytes, which ReadFeatures reads back
            // with ReadBytes(4) and BitConverter.ToInt32 on a little-endian machine; the header
            // has to come before SaveToStream so the reader can check it before handing the stream
            // to LoadFromStream.
            binaryW.Write(version.Major);
            binaryW.Write(version.Minor);
            feature.SaveToStream(fsOut);
            fsOut.Close();
            fsOut.Dispose();
        }

        //シュミレーション要素の保存
        /// <summary>
        /// Appends the specified feature.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="feature">The feature.</param>
        /// <param name="style">The style.</param>
        public void Append(String path, Feature feature, Style style)
        {
            string featureFileName = feature.ObjectID + ".feature";
            string styleFileName = feature.ObjectID + ".style";
            string rootDirectory = System.IO.Path.Combine(m_BaseDirectory, path);
            // Both files are created before anything is written, so a style file exists even when
            // style is null; in that case it holds only the 8-byte header.
            FileStream fsofeatureOut = CreateFile(rootDirectory, featureFileName);
            FileStream fsostyleOut = CreateFile(rootDirectory, styleFileName);
            BinaryWriter binaryfW = new BinaryWriter(fsofeatureOut);
            binaryfW.Write(version.Major);
            binaryfW.Write(version.Minor);
            feature.SaveToStream(fsofeatureOut);
            fsofeatureOut.Close();
            BinaryWriter binarysW = new BinaryWriter(fsostyleOut);
            binarysW.Write(version.Major);
            binarysW.Write(version.Minor);
            if (style != null)
            {
                try
                {
                    // StyleFactory.version is static shared state, so it is set right before every
                    // save or load rather than once.
                    StyleFactory.version = 2.0f;
                    StyleFactory.SaveStyle(fsostyleOut, style);
                    fsostyleOut.Close();
                }
                catch
                {
                    // If saving the style fails, the stream is closed and the exception passed on;
                    // the feature file written above stays on disk.
                    fsostyleOut.Close();
                    throw;
                }
            }
            else
            { fsostyleOut.Close(); }
        }

        /// <summary>
        /// 30划线数据保存
        /// </summary>
        /// <param name="path"></param>
        /// <param name="geometry"></param>
        public void Append(String path, Geometry geometry)
        {
            // A fresh Guid names each geometry file, so appending the same geometry twice yields
            // two files, and no key is returned to the caller.
            string geometryFileName = Guid.NewGuid() + ".geometry";
            string rootDirectory = System.IO.Path.Combine(m_BaseDirectory, path);
            FileStream fsoGeometryOut = CreateFile(rootDirectory, geometryFileName);
            BinaryWriter writer = new BinaryWriter(fsoGeometryOut);
            writer.Write(version.Major);
            writer.Write(version.Minor);
            GeometryFactory factory = new GeometryFactory();
            factory.SaveGeometry(fsoGeometryOut, geometry);
            fsoGeometryOut.Close();
        }

        /// <summary>
        /// 30划线数据保存
        /// </summary>
        /// <param name="path"></param>
        /// <param name="geometry"></param>
        /// <param name="style"></param>
        public void Append(String path, Geometry geometry, Style style)
        {
            // One Guid names both files so ReadGeometrys can pair the style with its geometry by
            // swapping the extension.
            Guid id = Guid.NewGuid();
            string geometryFileName = id + ".geometry";
            string styleFileName = id + ".style";
            string rootDirectory = System.IO.Path.Combine(m_BaseDirectory, path);
            FileStream fsoGeometryOut = CreateFile(rootDirectory, geometryFileName);
            FileStream fsoStyleOut = CreateFile(rootDirectory, styleFileName);
            BinaryWriter writer = new BinaryWriter(fsoGeometryOut);
            writer.Write(version.Major);
            writer.Write(version.Minor);
            GeometryFactory factory = new GeometryFactory();
            factory.SaveGeometry(fsoGeometryOut, geometry);
            fsoGeometryOut.Close();
            BinaryWriter writerStyle = new BinaryWriter(fsoStyleOut);
            writerStyle.Write(version.Major);
            writerStyle.Write(version.Minor);
            StyleFactory.version = 2.0f;
            StyleFactory.SaveStyle(fsoStyleOut, style);
            fsoStyleOut.Close();
        }

        /// <summary>
        /// 作图中对测量长度的保存,保存为序列化对象
        /// </summary>
        /// <param name="path"></param>
        /// <param name="Ameasure"></param>
        public void Append(string path, MeasureLength Ameasure)
        {
            Guid id = Guid.NewGuid();
            // The generated id is stored on the measure itself; ReMove later rebuilds the file
            // name from this ID.
            Ameasure.ID = id.ToString();
            string MeasureLengthName = id + ".MeasureLength";
            string dir = Path.Combine(m_BaseDirectory, path);

            string filePath = Path.Combine(dir, MeasureLengthName);
            // Writes only when no file of that name exists; with a newly generated Guid that is
            // the usual case.
            if (!File.Exists(filePath))
            {
                //创建文件夹
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));

                FileStream fs = new FileStream(filePath, FileMode.OpenOrCreate);
                BinaryFormatter bin = new BinaryFormatter();
                try
                {
                    bin.Serialize(fs, Ameasure);
                }
                finally
                {
                    // Closing in finally releases the file even when Serialize throws; the
                    // exception still reaches the caller.
                    fs.Close();
                }
            }
        }

        //要素の展開
        //入力物件（物件要素保存対象物件ディレクトリ）
        //出力物件（物件要素が入っている物件アレー）
        /// <summary>
        /// Reads the feature entity style.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="features">The features.</param>
        /// <param name="styles">The styles.</param>
        public void ReadFeatures(String path, out Feature[] features, out Style[] styles)
        {
            // Path.Combine with an empty path yields the base directory itself.
            string rootDirectory = Path.Combine(m_BaseDirectory, path);
            DirectoryInfo folder = new DirectoryInfo(rootDirectory);
            FileInfo[] files = folder.GetFiles("*.feature");
            FileInfo[] fileStyles = folder.GetFiles("*.style");
            // Both result arrays are sized by the .feature count and share index i, so styles[i]
            // belongs to features[i]; a .style file with no matching feature is never read.
            Feature[] ft = new Feature[files.Length];
            Style[] ts = new Style[files.Length];
            for (int i = 0; i < files.Length; i++)
            {
                FileStream fs = new FileStream(files[i].FullName, FileMode.Open, FileAccess.Read);
                try
                {
                    BinaryReader reader = new BinaryReader(fs);
                    // Reads the two 4-byte header ints; for a 1.0 file they are 1 and 0, and any
                    // other pair leaves ft[i] null with the stream not read past the header.
                    int major = BitConverter.ToInt32(reader.ReadBytes(4), 0);
                    int minor = BitConverter.ToInt32(reader.ReadBytes(4), 0);
                    if (major == version.Major && minor == version.Minor)
                    {
                        ft[i] = new Feature();
                        ft[i].LoadFromStream(fs);
                    }
                    fs.Close();
                }
                catch { ft[i] = null; fs.Close(); }

                // For example 12.feature becomes 12.style in the same folder, which is then looked
                // up among the listed style files by full name.
                string styleName = Path.ChangeExtension(files[i].FullName, ".style");
                bool hasStyle = false;
                for (int j = 0; j < fileStyles.Length; j++)
                {
                    if (styleName == fileStyles[j].FullName)
                    {
                        hasStyle = true;
                        break;
                    }
                }
                if (hasStyle)
                {
                    FileStream fsStyle = new FileStream(styleName, FileMode.Open, FileAccess.Read);
                    try
                    {
                        BinaryReader readerStyle = new BinaryReader(fsStyle);
                        // These reads advance the stream past the 8-byte style header; the values
                        // are not compared with version.
                        int majorStyle = BitConverter.ToInt32(readerStyle.ReadBytes(4), 0);
                        int minorStyle = BitConverter.ToInt32(readerStyle.ReadBytes(4), 0);
                        StyleFactory.version = 2.0f;
                        ts[i] = StyleFactory.LoadStyle(fsStyle);
                        fsStyle.Close();
                    }
                    catch { ts[i] = null; fsStyle.Close(); }
                }
                else
                {
                    // Without a matching style file, styles[i] ends up null.
                    if (ts.Length <= i)
                        continue;
                    else if (ts.Length == 0)
                        continue;
                    else
                    { ts[i] = null; }
                }
            }
            features = ft;
            styles = ts;
        }

        /// <summary>
        /// 反序列化 讀取
        /// </summary>
        /// <param name="path"></param>
        /// <param name="geometries"></param>
        /// <param name="styles"></param>        
        public void ReadGeometrys(String path, out Geometry[] geometries, out Style[] styles)
        {
            // Follows the same scheme as ReadFeatures for .geometry files, with GeometryFactory
            // parsing the body after the version header.
            string rootDirectory = Path.Combine(m_BaseDirectory, path);
            DirectoryInfo folder = new DirectoryInfo(rootDirectory);
            FileInfo[] files = folder.GetFiles("*.geometry");
            FileInfo[] fileStyles = folder.GetFiles("*.style");
            Geometry[] ft = new Geometry[files.Length];
            Style[] ts = new Style[files.Length];
            for (int i = 0; i < files.Length; i++)
            {
                FileStream fs = new FileStream(files[i].FullName, FileMode.Open, FileAccess.Read);

                try
                {
                    BinaryReader reader = new BinaryReader(fs);
                    int major = BitConverter.ToInt32(reader.ReadBytes(4), 0);
                    int minor = BitConverter.ToInt32(reader.ReadBytes(4), 0);
                    if (major == version.Major && minor == version.Minor)
                    {
                        GeometryFactory geometryFactory = new GeometryFactory();
                        ft[i] = geometryFactory.LoadGeometry(fs);
                    }
                    fs.Close();
                }
                catch { ft[i] = null; fs.Close(); }
                string stylename = Path.ChangeExtension(files[i].FullName, ".style");
                bool hasStyle = false;
                for (int j = 0; j < fileStyles.Length; j++)
                {
                    if (stylename == fileStyles[j].FullName)
                    {
                        hasStyle = true;
                        break;
                    }
                }
                if (hasStyle)
                {
                    FileStream fsStyle = new FileStream(stylename, FileMode.Open, FileAccess.Read);
                    try
                    {
                        // Seeking to 8 skips the style header without reading it, the same effect
                        // as the two ReadBytes calls in ReadFeatures.
                        fsStyle.Seek(8, System.IO.SeekOrigin.Begin);
                        StyleFactory.version = 2.0f;
                        ts[i] = StyleFactory.LoadStyle(fsStyle);
                        fsStyle.Close();
                    }
                    catch
                    {
                        ts[i] = null;
                        fsStyle.Close();
                    }
                }
                else
                {
                    ts[i] = null;
                }
            }
            geometries = ft;
            styles = ts;
        }
        
        /// <summary>
        /// Reads the measure lengths.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="measureLength">Length of the measure.</param>
        public void ReadMeasureLength(string path,out MeasureLength[] measureLength)
        {
            string rootDirectory = Path.Combine(m_BaseDirectory, path);
            DirectoryInfo folder = new DirectoryInfo(rootDirectory);
            FileInfo[] files = folder.GetFiles("*.MeasureLength");
            // One slot per .MeasureLength file; a slot stays null if its file has vanished, cannot
            // be opened, or fails to deserialize.
            measureLength = new MeasureLength[files.Length];
            for (int i = 0; i < files.Length; i++)
            {
                string fileName = files[i].FullName;
                // The file was listed a moment ago but may be gone by now; such entries are
                // skipped and their slot stays null.
                if (!File.Exists(fileName))
                    continue;
                FileStream fs = null;
                try
                {
                    fs = new FileStream(fileName, FileMode.Open);
                }
                catch { continue; }
                try
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    // With this binder, any type name other than MeasureLength makes Deserialize
                    // throw, which the catch below turns into a null slot.
                    bf.Binder = new MeasureLengthBinder();
                    measureLength[i] = (MeasureLength)bf.Deserialize(fs);
                }
                catch {
                    measureLength[i] = null;
                }
                finally
                {
                    fs.Close();
                }
            }
        }
        /// <summary>
        /// Res the move.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="feature">The feature.</param>
        public void ReMove(string path,Feature feature)
        {
            // Exceptions from deletion, such as a locked file, are rethrown to the caller; the
            // feature file may already be gone when the style deletion fails.
            try
            {
                string featureFileName = feature.ObjectID + ".feature";
                string featureAbsolutePath = Path.Combine(m_BaseDirectory, path);

                // The directory and file name are joined with a Windows backslash rather than
                // Path.Combine.
                string featureFilePath = featureAbsolutePath + "\\" + featureFileName;
                // Missing files are skipped, so removing a feature that has no style file, or was
                // never saved, is not an error.
                if (File.Exists(featureFilePath))
                {
                    File.Delete(featureFilePath);
                }

                string styleFileName = feature.ObjectID + ".style";
                string styleAbsolutePath = Path.Combine(m_BaseDirectory, path);

                string styleFilePath = styleAbsolutePath + "\\" + styleFileName;
                if (File.Exists(styleFilePath))
                {
                    File.Delete(styleFilePath);
                }
            }
            catch
            { throw; }
        }
        /// <summary>
        /// Res the move.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="m_measureLength">The m_measure length.</param>
        public void ReMove(string path, MeasureLength m_measureLength)
        {
            // Unlike the feature overload, any failure here is swallowed, so the caller cannot
            // tell whether the file was deleted.
            try
            {
                // ID is the Guid string set by Append, so the name matches the file written there.
                string ID = m_measureLength.ID.ToString();
                string MeasureLengthName = ID + ".MeasureLength";
                string featureAbsolutePath = Path.Combine(m_BaseDirectory, path);
                string measureLengthFilePath = featureAbsolutePath + "\\" + MeasureLengthName;
                if (File.Exists(measureLengthFilePath))
                {
                    File.Delete(measureLengthFilePath);
                }
            }
            catch
            { }
        }
        /// <summary>
        /// Clears the specified path.
        /// </summary>
        /// <param name="Path">The path.</param>
        public void Clear(string Path)
        {
            // Path is used as given, not joined with BaseDirectory, and the recursive delete
            // removes every file and sub folder in it.
            if (Directory.Exists(Path))
            {
                Directory.Delete(Path, true);
            }
        }

        /// <summary>
        /// Lets a .MeasureLength file make no object but a MeasureLength.
        /// </summary>
        private class MeasureLengthBinder : SerializationBinder
        {
            /// <summary>
            /// Only the exact full type name of MeasureLength is accepted, whatever assembly name
            /// the stream gives; any other type name throws SerializationException.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(MeasureLength).FullName)
                {
                    return typeof(MeasureLength);
                }
                throw new SerializationException("Not a MeasureLength: " + typeName);
            }
        }
    }
}
