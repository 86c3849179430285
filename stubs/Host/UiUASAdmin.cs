// Stand-in for the host program's SDK (its user authorization admin library): reads the users
// and groups of a password-protected user authorization package, so the add-in can run outside
// the host. Plain form: users.xml holds <Users><User Name=".."><Group>..</Group></User></Users>,
// groups.xml holds <Groups><Group Name=".."><Grant>..</Grant></Group></Groups>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ICSharpCode.SharpZipLib.Zip;

namespace ABBInternal.UiUASAdmin
{
	public static class UasZipHelper
	{
		/// <summary>
		/// Extracts users.xml and groups.xml from the package to a temp folder; false when the
		/// file is not such a package or the password is wrong.
		/// </summary>
		public static bool Load(string path, string password, out string usersFilePath, out string groupsFilePath)
		{
			usersFilePath = groupsFilePath = null;
			var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			try
			{
				using (var zip = new ZipFile(path))
				{
					zip.Password = password;
					usersFilePath = Extract(zip, "users.xml", folder);
					groupsFilePath = Extract(zip, "groups.xml", folder);
				}
				return usersFilePath != null && groupsFilePath != null;
			}
			catch (Exception ex) when (ex is ZipException || ex is IOException)
			{
				return false;
			}
		}

		private static string Extract(ZipFile zip, string name, string folder)
		{
			var entry = zip.Cast<ZipEntry>().FirstOrDefault(e => e.IsFile && string.Equals(Path.GetFileName(e.Name), name, StringComparison.OrdinalIgnoreCase));
			if (entry == null)
			{
				return null;
			}
			Directory.CreateDirectory(folder);
			var target = Path.Combine(folder, name);
			using (var input = zip.GetInputStream(entry))
			using (var output = File.Create(target))
			{
				input.CopyTo(output);
			}
			return target;
		}
	}

	public class UasUser
	{
		public string Name { get; set; }
		public List<string> Groups { get; set; }
	}

	public class UasGroup
	{
		public string Name { get; set; }
		public List<string> Grants { get; set; }
	}

	/// <summary>
	/// Reads the users and groups files; the flag the add-in passes changes nothing here.
	/// </summary>
	public class XmlImport
	{
		public List<UasUser> LoadUsers(string path, bool fromPackage)
		{
			return XDocument.Load(path).Root.Elements("User")
				.Select(u => new UasUser { Name = (string)u.Attribute("Name"), Groups = u.Elements("Group").Select(g => g.Value).ToList() })
				.ToList();
		}

		public List<UasGroup> LoadGroups(string path, bool fromPackage)
		{
			return XDocument.Load(path).Root.Elements("Group")
				.Select(g => new UasGroup { Name = (string)g.Attribute("Name"), Grants = g.Elements("Grant").Select(x => x.Value).ToList() })
				.ToList();
		}
	}

	public static class UASValidator
	{
		public const string AdminGrant = "UAS_ADMINISTRATION";

		/// <summary>
		/// True when some user belongs to a group that holds the user administration grant.
		/// </summary>
		public static bool CheckUASAdmin(List<UasUser> users, List<UasGroup> groups)
		{
			var adminGroups = groups.Where(g => g.Grants.Contains(AdminGrant)).Select(g => g.Name);
			return users.Any(u => u.Groups.Intersect(adminGroups).Any());
		}
	}
}
