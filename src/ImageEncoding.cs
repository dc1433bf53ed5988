/*
 * Converts binary data to and from Base64 text, and wraps an encoded image in an XML element as a
 * CDATA section. The stream methods pump data through a CryptoStream with a Base64 transform in
 * 4096-byte chunks, using one static buffer that all calls share. Encoding an image first saves it
 * to a temporary file, reads that file back and deletes it. Decoding treats the node's first child
 * as the CDATA holding the text.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Drawing;
using System.Xml;

namespace Quaratia.Legacy.Version3_1
{
	internal class ImageEncoding
	{
		/// <summary>
		/// BUFFER_SIZE is a const, so it already holds 4096 when this static initializer runs even
		/// though it is declared below.
		/// </summary>
		private static byte [] _Buffer = new byte[BUFFER_SIZE];
		private const int BUFFER_SIZE = 4096;

		private ImageEncoding()
		{}


		public static string EncodeBinaryToBase64(System.IO.Stream data)
		{
			Stream outputStream = new MemoryStream();
			// Encoding always starts from the stream's beginning, whatever its current position.
			data.Seek(0,SeekOrigin.Begin);

			Int32 read;

			CryptoStream cs = new CryptoStream(data, new ToBase64Transform(), CryptoStreamMode.Read);
			
			do
			{

				// A read of 0 bytes ends the loop after one empty write.
				read = cs.Read(_Buffer, 0, BUFFER_SIZE);

				outputStream.Write(_Buffer, 0, read);
			} while(read > 0);

			outputStream.Flush();
			outputStream.Seek(0, SeekOrigin.Begin);


			// read-out the encoded data
			StreamReader sr = new StreamReader(outputStream);

			string encodedData = sr.ReadToEnd();

			return encodedData;
		}

		public static Stream DecodeBase64ToBinary(string data)
		{
			MemoryStream inStream = new MemoryStream();
			MemoryStream outStream = new MemoryStream();

			// The string is written with the writer's default UTF-8 encoding so the transform can
			// read it as bytes.
			StreamWriter sw = new StreamWriter(inStream);
			sw.Write(data);
			sw.Flush();
			inStream.Seek(0, SeekOrigin.Begin);
			
			CryptoStream cs = new CryptoStream(inStream, new FromBase64Transform(), CryptoStreamMode.Read);
			int read;
			
			do
			{
				read = cs.Read(_Buffer, 0, BUFFER_SIZE);

				outStream.Write(_Buffer, 0, read);			
			} while(read > 0);

			outStream.Flush();
			outStream.Seek(0, SeekOrigin.Begin);

			// Returned positioned at its start, ready for Image.FromStream.
			return outStream;
		}

		public static XmlNode EncodeImageToNode(Image image, XmlDocument doc)
		{

			XmlNode imageNode = doc.CreateElement("Image");

			Stream imageStream = new MemoryStream();
			string tempFileName = System.IO.Path.GetTempFileName();
			image.Save(tempFileName);
			
			imageStream = System.IO.File.Open(tempFileName, FileMode.Open);
	
			string encodedImageData = ImageEncoding.EncodeBinaryToBase64(imageStream);

			imageStream.Close();

			System.IO.File.Delete(tempFileName);
	
			XmlCDataSection cdata = doc.CreateCDataSection(encodedImageData);

			imageNode.AppendChild(cdata);

			return imageNode;
		}

		public static Image DecodeImageFromNode(XmlNode node)
		{
			XmlCDataSection encodedImage = (XmlCDataSection)(node.FirstChild);

			Stream decodedImage = ImageEncoding.DecodeBase64ToBinary(encodedImage.Value);
			
			Image image = System.Drawing.Image.FromStream(decodedImage, false);

			return image;
		}
	}
}
