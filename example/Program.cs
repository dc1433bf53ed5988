using System;
using Quaratia.Legacy.Version3_1;

namespace ConvertLegacy
{
	/// <summary>
	/// Converts one legacy design document to the 3.5 layout: ConvertLegacy &lt;legacy file&gt; &lt;output file&gt;.
	/// </summary>
	internal class Program
	{
		[STAThread]
		private static int Main(string[] args)
		{
			if (args.Length != 2)
			{
				Console.Error.WriteLine("usage: ConvertLegacy <legacy file> <output file>");
				return 2;
			}
			if (!FileIO.IsLegacyFile(args[0]))
			{
				Console.Error.WriteLine(args[0] + " is not a legacy document.");
				return 1;
			}
			FileIO.Step1PrepareFiles();
			FileIO.Step2LoadLegacyFile(args[0]);
			FileIO.Step3DoConversionStages();
			FileIO.Step4SaveFileTo(args[1]);
			Console.WriteLine("Wrote " + args[1]);
			return 0;
		}
	}
}
