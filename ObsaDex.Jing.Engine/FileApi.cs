/*
 * Passes file and directory calls straight to System.IO, implementing IFileApi so that SaveTarget
 * and the documents reach the disk only through an injected object that can be replaced.
 */
using System;
using System.IO;

namespace ObsaDex.Jing.Engine
{
	class FileApi : IFileApi
	{
		public bool File_Exists(string path)
		{
			return File.Exists(path);
		}

		public void File_Delete(string path)
		{
			File.Delete(path);
		}

		public void File_Copy(string source, string destination)
		{
			// File.Copy with two arguments throws if the destination already exists, so callers
			// choose a free name first.
			File.Copy(source, destination);
		}

		public void File_Move(string source, string destination)
		{
			File.Move(source, destination);
		}

		public System.IO.Stream File_Create(string path)
		{
			// The returned stream is open and belongs to the caller, who must dispose it.
			return File.Create(path);
		}

		public System.IO.Stream File_Read(string path)
		{
			return File.OpenRead(path);
		}
		public bool Directory_Exists(string directory)
		{
			return Directory.Exists(directory);
		}

		public long File_Length(string path)
		{
			FileInfo info = new FileInfo(path);
			return info.Length;
		}

		public DateTime File_CreateDate(string path)
		{
			FileInfo info = new FileInfo(path);
			return info.CreationTime;
		}
	}
}
