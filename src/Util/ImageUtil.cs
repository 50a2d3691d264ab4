/*
 * Copies the whole content of a BitmapImage's source stream into a byte array. It returns null
 * when the image has no stream, when the stream is empty, or when reading fails; a failure is also
 * logged through ErrorAdapter.
 */
using System;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows;

namespace AlroNex.Util
{
    internal class ImageUtil
    {
        /// <summary>
        /// 获得图片的字节数组
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        public static byte[] bitmapimagetobytearray(BitmapImage bmp)
        {
            byte[] buffer = null;
            try
            {
                Stream stream = bmp.StreamSource;
                if (stream != null && stream.Length > 0)
                {
                    // Decoding the image may leave the stream positioned at its end, and reading
                    // from there would yield an empty array. Rewinding first makes the read cover
                    // every byte.
                    stream.Position = 0;
                    // The reader leaves the stream open: it still belongs to the image.
                    using (BinaryReader br = new BinaryReader(stream, System.Text.Encoding.UTF8, true))
                    {
                        buffer = br.ReadBytes((Int32)stream.Length);
                    }
                }
            }
            catch (Exception e)
            {
                Adapter.ErrorAdapter.saveerror("error", "ImageUtil.cs", e.Message, e.StackTrace);
            }
            return buffer;
        }
    }
}
