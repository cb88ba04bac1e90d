/*
 * Looks up localized strings in .resources files named after the application code, in the
 * directory of this assembly.
 */
using System.Resources;
using System.IO;
using System.Reflection;

namespace Alvono.Obretix {
	public class Localization {
		ResourceManager res;

		public string ResourcePath {
			get {
				return Path.GetDirectoryName(this.GetType().Assembly.Location);
			}
		}

		public string this[string Name] {
			get {
				// Returns null for an unknown name. Releasing afterwards closes the loaded
				// resource sets between lookups.
				string localized = res.GetString(Name);
				res.ReleaseAllResources();
				return localized;
			}
		}

		public Localization(string ApplicationCode) {
			res = ResourceManager.CreateFileBasedResourceManager(ApplicationCode, this.ResourcePath, null);
		}
	}

}
