using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Plugin.SEM.Infrastructure
{
  public static class DirUtils
  {
		/// <summary>
		/// Clear a directory recurively
		/// </summary>
		/// <param name="directory">DirectoryInfo object representing directory</param>
		static void Empty(DirectoryInfo directory)
		{
			// Only the contents go; the directory itself stays, and any file or folder that cannot
			// be removed throws and stops the rest.
			foreach (FileInfo file in directory.GetFiles()) file.Delete();
			foreach (DirectoryInfo subDirectory in directory.GetDirectories()) subDirectory.Delete(true);
		}

		/// <summary>
		/// Empties the folder but keeps it. A missing folder is a no-op.
		/// </summary>
		public static void ClearDirectory(string pathToDirectory)
		{
			// Protect against deleting the root folders
			if (pathToDirectory == @"A:\") return;
			if (pathToDirectory == @"B:\") return;
			if (pathToDirectory == @"C:\") return;
			if (pathToDirectory == @"D:\") return;
			if (pathToDirectory == @"E:\") return;
			if (pathToDirectory == @"F:\") return;
			if (pathToDirectory == @"G:\") return;

			if (System.IO.Directory.Exists(pathToDirectory))
				Empty(new DirectoryInfo(pathToDirectory));
		}

	  public static void DeleteDirectoryRecursively(string pathToDirectory)
	  {
		  // Unlike ClearDirectory, this has no root guard and removes the folder itself with
		  // everything under it.
		  if (System.IO.Directory.Exists(pathToDirectory))
			  new DirectoryInfo(pathToDirectory).Delete(true);
	  }

		public static void CreateDirectoryForPathIfNeeded(string path)
		{
			// A last segment containing a dot is taken as a file name, so "C:\data\v1.2" creates
			// only "C:\data".
			if (Path.GetFileName(path).Contains("."))
				path = Path.GetDirectoryName(path);
			if (!Directory.Exists(path))
				DirUtils.CreateDirectoryRecursively(path);
		}

		/// <summary>
		/// Create a directory and all its parent directories:
		/// In case we have server path, and we need to create the
		/// entire tree from a specific path
		/// </summary>
		/// <param name="path">Directory path</param>
		public static void CreateDirectoryRecursively(string path)
		{
			// Builds the path one level at a time from the root, so each parent exists before its
			// child is created.
			bool isServerPath = false;
			// Server path 
			if (path.StartsWith(@"\\"))
			{
				isServerPath = true;
				// The leading "\\" is stripped so the split below does not yield empty leading
				// entries; it is put back on every built path.
				path = path.Substring(2); 
			}

			char backSlash = '\\';
			// Folders names are: usually Z or A(=10) or V:1(typicaly V:1 is used in case the root dir has Z of A)
			string[] foldersNames = path.Split(new char[] { '\\', '/' });

			// The first segment is the drive (e.g. "C:") or the server name, and is never created
			// itself.
			string root = foldersNames[0];

			int startFrom = 1;
			string accumulatedToCreate = "";

			for (int i = startFrom; i < foldersNames.Length; i++)
			{
				accumulatedToCreate = Path.Combine(accumulatedToCreate, foldersNames[i]);
				string nameToCreate = (isServerPath ? @"\\" : "") + root + backSlash + accumulatedToCreate;
				if (!Directory.Exists(nameToCreate))
					Directory.CreateDirectory(nameToCreate);
			}
		}


	  public static IList<string> GetDirectoriesToDepth(string path, int depth)
	  {
		  List<string> directoriesList = Directory.GetDirectories(path).ToList();
		  // depth 0 returns only the direct children; depth 1 adds grandchildren, and so on.
		  // Parents come first, then each subtree in turn.
		  if (depth > 0)
		  {
			  foreach (string curPath in Directory.GetDirectories(path))
			  {
				  directoriesList.AddRange(GetDirectoriesToDepth(curPath,depth-1));
			  }
		  }
		  return directoriesList;
	  }

	  public static List<string> GetFilesRecursive(string path, string mask = "*.*")
		{
			List<string> result = new List<string>();
			Stack<string> stack = new Stack<string>();
 
			stack.Push(path);
 
			while (stack.Count > 0)
			{
				string dir = stack.Pop();
 
				// Folders that cannot be read (e.g. access denied) are skipped silently along with
				// their subtrees, so the result may be partial.
				try
				{
					result.AddRange(Directory.GetFiles(dir, mask));
 
					foreach (string dn in Directory.GetDirectories(dir))
					{
						stack.Push(dn);
					}
				}
				catch
				{
				}
			}
 
			return result;
		}
  }
}
