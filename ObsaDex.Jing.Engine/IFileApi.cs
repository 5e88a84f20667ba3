/*
 * Puts file existence, delete, copy, move, stream create and read, length and creation date, plus
 * a directory existence test, behind one interface.
 */
using System;
using System.IO;

namespace ObsaDex.Jing.Engine
{
	public interface IFileApi
	{
		bool File_Exists( string path );

		void File_Delete( string path );

		void File_Copy( string source, string destination );

		void File_Move( string source, string destination );

		Stream File_Create( string path );

		Stream File_Read( string path );

		long File_Length( string path );

		DateTime File_CreateDate( string path );

		bool Directory_Exists( string directory );
	}
}
