using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// PatchBuilder RESOURCES OUT: packs into OUT/patch_001.zip an entry xml_NAME.dat for each data
/// table RESOURCES/xml/NAME.xml and for the menu messages, each the DCrypt encryption of the file.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		string resources = args[0];
		string outDir = args[1];
		Directory.CreateDirectory(outDir);

		string zipPath = Path.Combine(outDir, "patch_001.zip");
		using (ZipOutputStream zip = new ZipOutputStream(File.Create(zipPath)))
		{
			foreach (string file in Directory.GetFiles(Path.Combine(resources, "xml"), "*.xml"))
			{
				Add(zip, file);
			}
			Add(zip, Path.Combine(resources, "message_menu.xml"));
		}
		Console.WriteLine("PatchBuilder: " + zipPath);
		return 0;
	}

	static void Add(ZipOutputStream zip, string file)
	{
		zip.PutNextEntry(new ZipEntry("xml_" + Path.GetFileNameWithoutExtension(file) + ".dat"));
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(DCrypt.Encrypt(File.ReadAllText(file)));
		zip.Write(bytes, 0, bytes.Length);
		zip.CloseEntry();
	}
}
