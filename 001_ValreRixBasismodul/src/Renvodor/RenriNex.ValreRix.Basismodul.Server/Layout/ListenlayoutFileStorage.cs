using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// Die mitgelieferten Listenlayouts (System): je eine XML-Datei (.xml) im Ordner Daten/Listenlayouts/&lt;Ordner&gt;.
    /// </summary>
    public class ListenlayoutFileStorage : IDokumentStorage<Listenlayout>
    {
        private const string Extension = ".xml";
        private readonly string ordnerId;
        private readonly string dir;
        private readonly List<DokumentInfo> dokumentInfos;

        public ListenlayoutFileStorage(string dir)
        {
            this.ordnerId = Path.GetFileName(dir);
            this.dir = FilePathConverter.ConvertStringToValidPath(dir);
            this.dokumentInfos = (Directory.Exists(this.dir) ? Directory.GetFiles(this.dir, "*" + Extension) : new string[0])
                .Select(file => (DokumentInfo)new ListenlayoutInfo(this, FilePathConverter.ConvertValidPathToString(Path.GetFileNameWithoutExtension(file))))
                .ToList();
        }

        public string OrdnerId
        {
            get { return ordnerId; }
        }

        public string Ordner
        {
            get { return ordnerId; }
        }

        public bool IsLastWriteAccessSupported
        {
            get { return true; }
        }

        public bool IsSystem
        {
            get { return true; }
        }

        public IEnumerable<DokumentInfo> DokumentInfos
        {
            get { return dokumentInfos; }
        }

        public DateTime GetLastWriteAccess(string name)
        {
            return File.GetLastWriteTime(GetPath(name));
        }

        public bool Exists(string name)
        {
            return dokumentInfos.Any(info => info.Name == name);
        }

        public void Delete(string name)
        {
            File.Delete(GetPath(name));
            dokumentInfos.RemoveAll(info => info.Name == name);
        }

        public Listenlayout GetContent(string name)
        {
            return LoadFromString(File.ReadAllText(GetPath(name)));
        }

        public void SetContent(string name, Listenlayout content)
        {
            Directory.CreateDirectory(dir);
            File.WriteAllText(GetPath(name), SaveToString(content));
            if (!Exists(name))
                dokumentInfos.Add(new ListenlayoutInfo(this, name));
        }

        public IDokumentContentInfo GetContentInfo(DokumentInfo dokumentInfo)
        {
            return new DokumentContentInfo<Listenlayout>(dokumentInfo, GetContent(dokumentInfo.Name));
        }

        public static string SaveToString(Listenlayout layout)
        {
            return XmlHelper.Serialize(layout);
        }

        /// <summary>Liest ein Listenlayout jeder bekannten Version und bringt es auf die aktuelle.</summary>
        public static Listenlayout LoadFromString(string xml)
        {
            int version = XmlHelper.Deserialize<FormatIndependentListenlayout>(xml).Version;
            if (version > Listenlayout.CurrentVersion)
                throw new VersionException();
            if (version == 0)
                xml = Listenlayout0To1.Convert(xml);
            return XmlHelper.Deserialize<Listenlayout>(xml).ConvertToCurrentVersion();
        }

        private string GetPath(string name)
        {
            return Path.Combine(dir, FilePathConverter.ConvertStringToValidPath(name) + Extension);
        }
    }
}
