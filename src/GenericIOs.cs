using System;
using System.Text;
using System.IO;
using System.Data;
using System.Windows.Forms;

namespace ProTitration
{
    public class GenericIOs
    {
        public enum enum_FileFormats
        {
            ASCII, Excel, Txt = ASCII
        }

        #region Excel IO operations
        /// <summary>
        /// Return an ASCII character represented by the given char value.
        /// </summary>
        /// <param name="startIndex"></param>
        /// <returns></returns>
        public static string GetASCIIChar(int startIndex)
        {
            string m_ASCIILetters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            // Indexes beyond the 26 letters fall back to "A", so only columns A to Z can be
            // addressed.
            if (startIndex < m_ASCIILetters.Length)
            {
                return m_ASCIILetters.Substring(startIndex, 1);
            }
            else
            {
                return "A";
            }
        }

        /// <summary>
        /// Writes the specified cell with the pecified content.
        /// </summary>
        /// <param name="objSheet_Late">
        /// The excel worksheet to write to. This object should be initiazed as
        /// using Late binding.
        /// </param>
        /// <param name="cellColumnIndex"></param>
        /// <param name="cellRowIndex"></param>
        /// <param name="cellContent"></param>
        /// <returns></returns>
        public static bool WriteExcelCell(object objSheet_Late, int cellColumnIndex, int cellRowIndex, string cellContent)
        {
            try
            {
                // Rows are taken as zero-based and cell addresses are one-based. Column 2, row 0
                // gives "C1".
                object[] args = new object[2] { GetASCIIChar(cellColumnIndex) + (cellRowIndex + 1).ToString(), Type.Missing };
                // The sheet is accessed by late binding through reflection, so no interop types
                // are needed at compile time.
                object range = objSheet_Late.GetType().InvokeMember("Range", System.Reflection.BindingFlags.GetProperty,
                    null, objSheet_Late, args);
                args = new object[1] { cellContent};

                range.GetType().InvokeMember("Value", System.Reflection.BindingFlags.SetProperty,
                    null, range, args);
            }
            catch
            {
                // Any failure, including a sheet object with no Range or Value member, is reported
                // as false rather than thrown.
                return false;
            }

            return true;
        }
        #endregion
        #region File path and ReArrange operations
        /// <summary>
        /// Rearranges and reorders a specified code string to make sure that it is hidden.
        /// </summary>
        /// <param name="asciiCodeString"></param>
        /// <returns></returns>
        public static string ReArrangeCodeString(string asciiCodeString)
        {
            string codeString = asciiCodeString;
            string[] asciiCode = new string[codeString.Length];
            for (int i = 0; i < codeString.Length; i++)
            {
                // Each character goes to position (i * 3) mod length. For length 5 the targets are
                // 0, 3, 1, 4, 2, so every slot is filled once.
                int startIndex = i * 3;

                // This repeated subtraction is a modulo. It keeps startIndex within 0..length-1
                // for any i.
                for (; startIndex >= codeString.Length; startIndex -= codeString.Length) ;

                asciiCode[startIndex] = codeString[i].ToString();
            }
            string resultCode = "";
            for (int i = 0; i < asciiCode.Length; i++)
            {
                resultCode += asciiCode[i];
            }
            // the following code is for making double encoding operation
            ASCIIEncoding asciiEncoding = new ASCIIEncoding();
            // The string is converted with ASCII encoding on both sides, so only ASCII text comes
            // back unchanged. An empty string yields empty segments and an empty result.
            byte[] bytes = ReArrangeCodeString(resultCode, true, null);
            return asciiEncoding.GetString(bytes);
        }
        /// <summary>
        /// This is an overrided function that performs the ReArrangeCodeString operation on a sub level of the encoding (sub bytes).
        /// </summary>
        /// <param name="asciiCodeString"></param>
        /// <param name="subEncodedBytes"></param>
        /// <returns></returns>
        public static byte[] ReArrangeCodeString(string asciiCodeString, bool reArrangeSubByteArrays, byte[] subEncodedBytes)
        {
            ASCIIEncoding asciiEncoding = new ASCIIEncoding();
            byte[] bytes = null;

            if (reArrangeSubByteArrays)
            {
                bytes = asciiEncoding.GetBytes(asciiCodeString);
            }
            else
            {
                bytes = subEncodedBytes;
            }

            // The bytes are split into three segments. For 10 bytes: byte1 = 10/3 = 3, byte2 = 3/2
            // = 1, byte3 = 10 - 4 = 6. The third segment always takes the remainder, so the sizes
            // add up to the input length.
            int byte1Count = bytes.Length / 3;
            int byte2Count = byte1Count / 2;
            int byte3Count = bytes.Length - (byte1Count + byte2Count);

            byte[] byte1 = new byte[byte1Count];
            byte[] byte2 = new byte[byte2Count];
            byte[] byte3 = new byte[byte3Count];
            byte[] currentDestinationByteArray = byte1;

            int currentEndIndex = byte1.Length;

            for (int i = 0; i < bytes.Length; i++)
            {
                if (i == currentEndIndex)
                {
                    if (currentDestinationByteArray == byte1)
                    {
                        currentDestinationByteArray = byte2;
                        currentEndIndex += byte2.Length;
                        // No byte is copied when the segment changes, so i is stepped back. The
                        // same index is then stored into the new segment on the next pass.
                        i--;
                    }
                    else if (currentDestinationByteArray == byte2)
                    {
                        currentDestinationByteArray = byte3;
                        currentEndIndex += byte3.Length;
                        i--;
                    }
                }
                else
                {
                    // currentEndIndex minus the segment length is where the current segment starts
                    // in the source, so this gives the offset within the segment.
                    currentDestinationByteArray[i - (currentEndIndex - currentDestinationByteArray.Length)] = bytes[i];
                }
            }

            //perform a dubble encoding for the hole operation.
            if (reArrangeSubByteArrays)
            {
                // Each segment is split again one level down. Passing false stops deeper
                // recursion, and the sub call works on the segment array it is given.
                byte1 = ReArrangeCodeString("", false, byte1);
                byte2 = ReArrangeCodeString("", false, byte2);
                byte3 = ReArrangeCodeString("", false, byte3);
            }

            byte[] tempXByte = byte1;
            byte[] tempYByte = byte2;
            byte[] tempZByte = byte3;

            // The segments are written back in the order Z, X, Y. For 10 bytes the output is the
            // 6-byte segment, then the 3-byte one, then the 1-byte one.
            byte1 = tempZByte;
            byte2 = tempXByte;
            byte3 = tempYByte;

            currentDestinationByteArray = byte1;
            currentEndIndex = byte1.Length;

            for (int i = 0; i < bytes.Length; i++)
            {
                if (i == currentEndIndex)
                {
                    if (currentDestinationByteArray == byte1)
                    {
                        currentDestinationByteArray = byte2;
                        currentEndIndex += byte2.Length;
                        i--;
                    }
                    else if (currentDestinationByteArray == byte2)
                    {
                        currentDestinationByteArray = byte3;
                        currentEndIndex += byte3.Length;
                        i--;
                    }
                }
                else
                {
                    bytes[i] = currentDestinationByteArray[i - (currentEndIndex - currentDestinationByteArray.Length)];
                }
            }

            return bytes;
        }
        /// <summary>
        /// This is a function that performs the reverse operation of the ReArrangeCodeString.
        /// </summary>
        /// <param name="reArrangeCodeString"></param>
        /// <returns></returns>
        public static string De_ReArrangeCodeString(string reArrangeCodeString)
        {
            ASCIIEncoding asciiEncoding = new ASCIIEncoding();
            string codeString = asciiEncoding.GetString(De_ReArrangeCodeString(true, asciiEncoding.GetBytes(reArrangeCodeString)));
            string[] asciiCode = new string[codeString.Length];
            for (int i = 0; i < codeString.Length; i++)
            {
                int startIndex = i * 3;

                for (; startIndex >= codeString.Length; startIndex -= codeString.Length) ;

                // This reads from the slot the forward mapping wrote to, so index i gets back the
                // character that started at i.
                asciiCode[i] = codeString[startIndex].ToString();
            }
            string resultCode = "";
            for (int i = 0; i < asciiCode.Length; i++)
            {
                resultCode += asciiCode[i];
            }
            return resultCode;
        }

        /// <summary>
        /// This is the sub level function that performs the decription operation on the binary level (sub bytes).
        /// </summary>
        /// <param name="reArrangeSubByteArrays"></param>
        /// <param name="encodedBytes"></param>
        /// <returns></returns>
        public static byte[] De_ReArrangeCodeString(bool reArrangeSubByteArrays, byte[] encodedBytes)
        {
            // Sizes come from the same formula the encoder used on the same length. Both sides
            // must keep this formula in step for the round trip to hold.
            int byte1Count = encodedBytes.Length / 3;
            int byte2Count = byte1Count / 2;
            int byte3Count = encodedBytes.Length - (byte1Count + byte2Count);

            // The encoded data begins with the former third segment. The counts are rotated so the
            // segments are cut at the same boundaries the encoder wrote.
            int swapByteTemp = byte3Count;
            byte3Count = byte2Count;
            byte2Count = byte1Count;
            byte1Count = swapByteTemp;

            byte[] byte1 = new byte[byte1Count];
            byte[] byte2 = new byte[byte2Count];
            byte[] byte3 = new byte[byte3Count];

            byte[] currentDestinationByteArray = byte1;

            int currentEndIndex = byte1.Length;

            for (int i = 0; i < encodedBytes.Length; i++)
            {
                if (i == currentEndIndex)
                {
                    if (currentDestinationByteArray == byte1)
                    {
                        currentDestinationByteArray = byte2;
                        currentEndIndex += byte2.Length;
                        i--;
                    }
                    else if (currentDestinationByteArray == byte2)
                    {
                        currentDestinationByteArray = byte3;
                        currentEndIndex += byte3.Length;
                        i--;
                    }
                }
                else
                {
                    currentDestinationByteArray[i - (currentEndIndex - currentDestinationByteArray.Length)] = encodedBytes[i];
                }
            }

            byte[] tempXByte = byte1;
            byte[] tempYByte = byte2;
            byte[] tempZByte = byte3;

            // This undoes the Z, X, Y order, putting the segments back as X, Y, Z before they are
            // joined.
            byte3 = tempXByte;
            byte1 = tempYByte;
            byte2 = tempZByte;

            //perform a dubble decoding for the hole operation.
            if (reArrangeSubByteArrays)
            {
                // The sub call writes its result back into the array it receives, so the segment
                // is restored in place and the return value is not needed.
                De_ReArrangeCodeString(false, byte1);
                De_ReArrangeCodeString(false, byte2);
                De_ReArrangeCodeString(false, byte3);
            }

            currentDestinationByteArray = byte1;
            currentEndIndex = byte1.Length;

            // This writes into encodedBytes itself, so the caller's array is overwritten and is
            // also the one returned.
            for (int i = 0; i < encodedBytes.Length; i++)
            {
                if (i == currentEndIndex)
                {
                    if (currentDestinationByteArray == byte1)
                    {
                        currentDestinationByteArray = byte2;
                        currentEndIndex += byte2.Length;
                        i--;
                    }
                    else if (currentDestinationByteArray == byte2)
                    {
                        currentDestinationByteArray = byte3;
                        currentEndIndex += byte3.Length;
                        i--;
                    }
                }
                else
                {
                    encodedBytes[i] = currentDestinationByteArray[i - (currentEndIndex - currentDestinationByteArray.Length)];
                }
            }

            return encodedBytes;
        }


        #endregion
        #region File and folder size / copy Utilities

        /// <summary>
        /// Returns the size of the specified directory in bytes
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        public static long GetDirectoryInfoSize(string folder)
        {
            long returnSize = 0;
            foreach (string file in Directory.GetFiles(folder))
            {
                FileInfo fi = new FileInfo(file);
                returnSize += fi.Length;
            }
            foreach (string dirr in Directory.GetDirectories(folder))
            {
                // Subfolders are added recursively, so the total covers the whole tree.
                returnSize += GetDirectoryInfoSize(dirr);
            }
            return returnSize;
        }

        /// <summary>
        /// Copies a directory from the "folderToCopyFrom" to the "folderToSaveTo" (the source directory to the target directory)
        /// </summary>
        /// <param name="folderToCopyFrom"></param>
        /// <param name="folderToSaveTo"></param>
        public static void CopyDirectory(string folderToCopyFrom, string folderToSaveTo)
        {
            // A new progress form is opened for each folder level. Its count covers only this
            // folder's files.
            ProgressingForm frm = new ProgressingForm();
            frm.Show();

            //construct a directory object of the folder to save to if it does not exist.
            if (!Directory.Exists(folderToSaveTo))
                Directory.CreateDirectory(folderToSaveTo);

            string[] files = Directory.GetFiles(folderToCopyFrom);
            frm.totalCount = files.Length;

            for (int i = 0; i < files.Length; i++)
            {
                string fileName = Path.GetFileName(files[i]);

                // if a file with the same name is found in the target directory, then delete it.
                if (File.Exists(folderToSaveTo + @"\" + fileName))
                            File.Delete(folderToSaveTo + @"\" + fileName);
                // copy the file from the source directory to the target directory.
                frm.Text = "Copying file ..." + folderToCopyFrom + @"\" + fileName + " to \\" + fileName;
                // Progress is updated before the copy, so it shows the file now being copied.
                frm.UpdateProgressingControls(i);
                File.Copy(folderToCopyFrom + @"\" + fileName,
                folderToSaveTo + @"\" + fileName);
            }

            // The form is disposed before recursing, so each subfolder's form replaces this one
            // instead of stacking on it.
            frm.Dispose();

            string[] dirrs = Directory.GetDirectories(folderToCopyFrom);
            for (int i = 0; i < dirrs.Length; i++)
            {
                string dirrName = Path.GetFileName(dirrs[i]);
                // recursively copy each directory.
                CopyDirectory(dirrs[i], folderToSaveTo + @"\" + dirrName);
            }
        }

        #endregion
    }
    /// <summary>
    /// A class that inherits its operational behaviors from the "System.IO.FileStream" of the Microsoft.Net framework
    /// library.
    /// </summary>
    public class FileStream_ObjectList : FileStream
    {
        public FileStream_ObjectList(string path, FileMode mode, FileAccess access, FileShare share)
            : base(path, mode, access, share)
        {
        }
    }
}
