/*
 * Keeps a shared Quaratia folder under the system temp path, plus a uniquely named subfolder for
 * the running process, in two static fields. Initialize must run first, since every other method
 * and path property dereferences those fields. PerformMaintinence prunes week-old entries from the
 * shared folder. Cleanup removes this run's subfolder, then removes the shared folder if it is
 * left empty.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace Quaratia.Legacy.Version3_1
{
	internal class ApplicationFiles
	{
		private static DirectoryInfo _AppTemporaryDirectory;
		private static DirectoryInfo _RunningInstanceTemporaryDirectory;

		private ApplicationFiles()
		{
		}

		public static void Initialize()
		{
			DirectoryInfo tmpDirInfo = new DirectoryInfo( Path.GetTempPath() +@"Quaratia\" );
			if(!tmpDirInfo.Exists)
				tmpDirInfo.Create();

			_AppTemporaryDirectory = tmpDirInfo;
			// A fresh GUID on each call gives each running instance its own subfolder, so
			// concurrent instances don't write into the same folder.
			_RunningInstanceTemporaryDirectory = tmpDirInfo.CreateSubdirectory( Guid.NewGuid().ToString() );
		}

		public static void PerformMaintinence()
		{
			FileSystemInfo[] infos = _AppTemporaryDirectory.GetFileSystemInfos();
			foreach( FileSystemInfo info in infos)
			{
				try
				{
					TimeSpan age = DateTime.Now.Subtract(info.LastWriteTime);
					// Days counts whole days only, so an entry written 7 days 23 hours ago
					// survives; deletion starts at 8 full days.
					if( age.Days > 7 )
					{
						DirectoryInfo dir = info as DirectoryInfo;
						if(dir != null)
							dir.Delete(true);
						else
							info.Delete();
					}
				}
				catch{}
			}
		}


		public static void Cleanup()
		{
			try
			{
				_RunningInstanceTemporaryDirectory.Delete(true);
				// The non-recursive Delete runs only when the folder is empty, so subfolders
				// belonging to other instances are left alone.
				if(_AppTemporaryDirectory.GetFileSystemInfos().Length == 0)
					_AppTemporaryDirectory.Delete();
			}
			catch{}
		}


		public static void ResetRunningInstanceTemporaryPath()
		{
			if( Directory.Exists( RunningInstanceTemporaryPath ) )
				Directory.Delete(RunningInstanceTemporaryPath, true);

			Directory.CreateDirectory( RunningInstanceTemporaryPath );
		}


		/// <summary>
		/// Recurses into subfolders and overwrites existing files; dest itself must already exist,
		/// since only nested folders are created here.
		/// </summary>
		private static void CopyDirectory(string src, string dest)
		{
			DirectoryInfo srcInfo = new DirectoryInfo(src);
			string destPath;
			foreach (FileSystemInfo info in srcInfo.GetFileSystemInfos())
			{
				destPath = Path.Combine(dest, info.Name);
				if( info is FileInfo )
					File.Copy( info.FullName, destPath, true );
				else 
				{
					Directory.CreateDirectory(destPath);
					CopyDirectory(info.FullName, destPath );
				}
			}
		}

		public static string SettingsPath
		{
			get { return DefaultSettingsPath; }
		}
		public static string DefaultSettingsPath
		{
			get { return Path.Combine(Application.StartupPath, @"DefaultSettings"); }
		}

		public static string RunningInstanceTemporaryPath
		{
			get { return _RunningInstanceTemporaryDirectory.FullName; }
		}
		public static string AppTemporaryPath
		{
			get { return _AppTemporaryDirectory.FullName; }
		}
	}
}
