using System.Text;
using System.Xml;

namespace VelveRia
{
	/// <summary>
	/// XmlDocument that remembers the path it was loaded from and registers the "android" prefix
	/// for namespace-aware queries.
	/// </summary>
	public class AndroidXmlDocument : XmlDocument
	{
		public const string AndroidXmlNamespace = "http://schemas.android.com/apk/res/android";

		protected readonly XmlNamespaceManager _namespace;
		private readonly string _path;

		public AndroidXmlDocument(string path)
		{
			_path = path;

			using (var xmlReader = new XmlTextReader(_path))
			{
				// A null resolver means no external DTDs or entities are fetched while loading.
				xmlReader.XmlResolver = null;
				xmlReader.Read();
				Load(xmlReader);
			}

			_namespace = new XmlNamespaceManager(NameTable);
			_namespace.AddNamespace("android", AndroidXmlNamespace);
		}

		/// <summary>
		/// Saves the XML document at the same as it was loaded from.
		/// This will override the original file.
		/// Returns the file path
		/// </summary>
		public string Save()
		{
			return SaveAs(_path);
		}

		/// <summary>
		/// Saves to a given XML document.
		/// Returns the file path
		/// </summary>
		public string SaveAs(string path)
		{
			// UTF8Encoding(false) writes the file without a byte order mark.
			using (var xmlWriter = new XmlTextWriter(path, new UTF8Encoding(false)))
			{
				xmlWriter.Formatting = Formatting.Indented;
				Save(xmlWriter);
			}

			return path;
		}
	}
}
