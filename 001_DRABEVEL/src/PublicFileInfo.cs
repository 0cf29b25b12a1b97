/*
 * Gathers tables that other users have shared into the static PublicTable_General dictionary.
 * Load_PublicFiles looks for a DRABEVEL folder at the root of each drive that
 * DiskUSB_Device.GetDrivesInfo returns and treats every subfolder as a user name. For each user
 * other than the current Windows user, it reads PublicFile.info through Load. Load deserializes
 * the file with BinaryFormatter, and PublicTableBinder restricts it to a string-to-string-list
 * dictionary and its component types.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace DRABEVEL
{
	class PublicFileInfo
	{
		public static Dictionary<string, List<string>> PublicTable_General = 
			new Dictionary<string, List<string>>();

		private sealed class PublicTableBinder : System.Runtime.Serialization.SerializationBinder
		{
			/// <summary>
			/// Resolves the requested type and returns it only if it is one of the listed
			/// dictionary, list, string, pair or comparer types. Any other type, or a name that
			/// does not resolve, throws SerializationException and aborts deserialization.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				Type type = Type.GetType(typeName + ", " + assemblyName, false);
				if (type != null
					&& (type == typeof(Dictionary<string, List<string>>)
						|| type == typeof(List<string>)
						|| type == typeof(string)
						|| type == typeof(string[])
						|| type == typeof(KeyValuePair<string, List<string>>)
						|| type == typeof(KeyValuePair<string, List<string>>[])
						|| type == EqualityComparer<string>.Default.GetType()))
				{
					return type;
				}
				throw new System.Runtime.Serialization.SerializationException("Unexpected type: " + typeName);
			}
		}

		private static Dictionary<string, List<string>> Load(string file)
		{
			try
			{
				var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				formatter.Binder = new PublicTableBinder();
				using (var stream = new FileStream(file, FileMode.Open))
				{
					// The cast throws if the stream's root is another allowed type, such as a bare
					// List<string>, and that lands in the catch like any other failure.
					Dictionary<string, List<string>> d = (Dictionary<string, List<string>>)formatter.Deserialize(stream);
					return d;
				}
			}
			catch (Exception e) { LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Normal);
				// Any failure yields an empty dictionary, so nothing is added for that user.
				return new Dictionary<string, List<string>>();
			}
		}

		public static void Load_PublicFiles()
		{
			foreach (DriveInfo item in DiskUSB_Device.GetDrivesInfo())
			{
				try
				{
					if (Directory.Exists(item.RootDirectory + "DRABEVEL"))
					{
						foreach (var itemDir in Directory.GetDirectories(item.RootDirectory + "DRABEVEL"))
						{
							string userName = Path.GetFileName(itemDir);
							if (File.Exists(itemDir + @"\PublicFile.info") && userName != Environment.UserName)
							{
								Dictionary<string, List<string>> d = Load(itemDir + @"\PublicFile.info");

								for (int i = 0; i < d.Count; i++)
								{
									// Keys get a prefix naming the folder's user and the drive
									// letter; for example, user folder U1 on E:\ with key K
									// becomes "[PUBLIC U1 E ] K". Add throws if the key is already
									// present, for instance on a second call without clearing, and
									// the catch below then skips the rest of that drive.
									PublicTable_General.Add(
										 @"[PUBLIC "
													+ userName
													+ " "
													+ item.RootDirectory.Name.Substring(0, 1)
													+ " ] " + d.ElementAt(i).Key,
											d.ElementAt(i).Value);
								}
							}
						}
					}
				}
				catch {
				}
			}
		}
	}
}
