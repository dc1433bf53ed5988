/*
 * Converts between a binary stream and Base64 text by pumping data through a CryptoStream with
 * ToBase64Transform or FromBase64Transform, 4096 bytes at a time, using one static buffer shared
 * by both methods.
 */
using System.IO;
using System.Security.Cryptography;

namespace Quaratia.Legacy.Version3_1
{
	class BinaryEncoding
	{
		private BinaryEncoding()
		{
		}

        private static byte[] _Buffer = new byte[BUFFER_SIZE];


        const int BUFFER_SIZE = 4096;

        public static string EncodeBinaryToBase64(Stream data)
        {
            MemoryStream msOut = new MemoryStream();
            // The input is rewound first, so the whole stream is encoded no matter where its
            // position was left.
            data.Seek(0, SeekOrigin.Begin);
            int read;
            CryptoStream cs = new CryptoStream(data, new ToBase64Transform(), CryptoStreamMode.Read);
                do
                {
                    // A read of zero ends the loop, and writing that final zero-length chunk adds
                    // nothing.
                    read = cs.Read(_Buffer, 0, BUFFER_SIZE);
                    msOut.Write(_Buffer, 0, read);
                } while (read > 0);

            msOut.Flush();
            msOut.Seek(0, SeekOrigin.Begin);
            StreamReader sr = new StreamReader(msOut);
            return sr.ReadToEnd();
        }
    
        public static Stream DecodeBase64ToBinary(string data)
        {
            MemoryStream msIn = new MemoryStream();
            MemoryStream msOut = new MemoryStream();

            // The string is written with StreamWriter's default encoding so the transform can read
            // its characters as bytes.
            StreamWriter sw = new StreamWriter(msIn);
            sw.Write(data);
            sw.Flush();
            msIn.Seek(0, SeekOrigin.Begin);

            CryptoStream cs = new CryptoStream(msIn, new FromBase64Transform(), CryptoStreamMode.Read);
            int read;
            do
            {
                read = cs.Read(_Buffer, 0, BUFFER_SIZE);
                msOut.Write(_Buffer, 0, read);
            } while (read > 0);
            msOut.Flush();
            // The result is rewound so the caller reads it from the start.
            msOut.Seek(0, SeekOrigin.Begin);
        	return msOut;
        }
	}
}
