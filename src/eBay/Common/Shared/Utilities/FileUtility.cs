/*
 * Saves and loads IBinarySerializable objects as files in the app's local folder, and deletes such
 * files. Writing creates or reuses the file and passes a BinaryWriter to the object; reading
 * passes a BinaryReader to it and can then delete the file. None of the methods throw: each
 * catches any exception and returns it, or returns null on success, so callers must check the
 * result.
 */
using System;
using System.Threading.Tasks;
using eBay.Common.Shared.Interfaces;
using Windows.Storage;
using System.IO;

namespace eBay.Common.Shared.Utilities
{
    public class FileUtility
    {
        /// <summary>
        /// Fills ibs from the named file. A missing file makes GetFileAsync throw, so it comes back
        /// as the returned exception. If ibs.Read throws, the file is kept even when deleteFile is
        /// true.
        /// </summary>
        public static async Task<Exception> ReadFromLocalFolderAsync(IBinarySerializable ibs, string fileName, bool deleteFile = false)
        {
            Exception ret = null;
            try
            {
                StorageFolder storageFolder = ApplicationData.Current.LocalFolder;
                if (storageFolder != null)
                {
                    StorageFile tStorageFile = await storageFolder.GetFileAsync(fileName);
                    if (tStorageFile != null)
                    {
                        using (Stream stream = await tStorageFile.OpenStreamForReadAsync())
                        using (BinaryReader binaryReader = new BinaryReader(stream)) ibs.Read(binaryReader);

                        // Runs only after both usings have closed the stream, so the file is no
                        // longer open when it is deleted.
                        if (deleteFile) await tStorageFile.DeleteAsync();
                    }
                }
            }
            catch (Exception e)
            {
                ret = e;
            }
            return ret;
        }

        /// <summary>
        /// Saves ibs to the named file, creating it if absent and cutting off what an earlier,
        /// longer write left. Returns null on success, otherwise the caught exception.
        /// </summary>
        public static async Task<Exception> WriteToLocalFolderAsync(IBinarySerializable ibs, string fileName)
        {
            Exception ret = null;
            try
            {
                StorageFolder storageFolder = ApplicationData.Current.LocalFolder;
                StorageFile tStorageFile = await storageFolder.CreateFileAsync(fileName, CreationCollisionOption.OpenIfExists);
                if (tStorageFile != null)
                {
                    using (Stream stream = await tStorageFile.OpenStreamForWriteAsync())
                    using (BinaryWriter binaryWriter = new BinaryWriter(stream))
                    {
                        ibs.Write(binaryWriter);
                        // Pushes any bytes the writer still holds into the stream, so the Position
                        // used as the new length counts them all.
                        binaryWriter.Flush();
                        stream.SetLength(stream.Position);
                    }
                }
            }
            catch (Exception e)
            {
                ret = e;
            }
            return ret;
        }

        /// <summary>
        /// A missing file is reported through the returned exception, as in the other methods.
        /// </summary>
        public static async Task<Exception> DeleteFromLocalFolderAsync(string fileName)
        {
            Exception ret = null;
            try
            {
                StorageFolder storageFolder = ApplicationData.Current.LocalFolder;
                if (storageFolder != null)
                {
                    StorageFile tStorageFile = await storageFolder.GetFileAsync(fileName);
                    if (tStorageFile != null)
                    {
                        await tStorageFile.DeleteAsync();
                    }
                }
            }
            catch (Exception e)
            {
                ret = e;
            }
            return ret;
        }
    }
}
