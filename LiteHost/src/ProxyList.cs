using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace LiteHost
{
    public class ProxyList : List<ProxyItem>
    {
        public enum NextProxy { Next, Random, Speed }
        public enum AnonymousUse { No, AnonymousOnly, NonanonymousOnly }

        /// <summary>
        /// The most proxies that a trial copy loads into a list.
        /// </summary>
        public const int TrialMaximum = 10;

        // Chaining settings read by ProxySocket
        public bool Modified;
        public int MinSuccessProxies = 1;
        public int MaxSuccessProxies = int.MaxValue;
        public NextProxy nextProxy = NextProxy.Next;
        public AnonymousUse anonymousUse = AnonymousUse.No;
        public bool IgnoreHTTP;

        /// <summary>
        /// The index of the entry with the same address and port, else -1.
        /// </summary>
        public int Find(ProxyItem proxy)
        {
            return FindIndex(delegate(ProxyItem item) { return item.IP == proxy.IP && item.Port == proxy.Port; });
        }

        /// <summary>
        /// Reads a text list, one "address:port" a line; lines that do not parse are skipped. An
        /// .xml file is read as Load reads it. A missing file, such as a success-once list not
        /// yet written, loads nothing.
        /// </summary>
        public void Import(string strFile, bool bTrial, int nCount)
        {
            if (Path.GetExtension(strFile).ToLower() == ".xml")
            {
                Load(strFile, bTrial, nCount);
                return;
            }
            if (!File.Exists(strFile))
                return;
            int nAdded = 0;
            foreach (string strLine in File.ReadAllLines(strFile))
            {
                string[] parts = strLine.Trim().Split(':');
                int nPort;
                if (parts.Length != 2 || parts[0].Length == 0 || !int.TryParse(parts[1], out nPort))
                    continue;
                if (bTrial && nCount + nAdded >= TrialMaximum)
                    break;
                ProxyItem item = new ProxyItem();
                item.IP = parts[0];
                item.Port = nPort;
                Add(item);
                nAdded++;
            }
        }

        public void Export(string strFile)
        {
            using (StreamWriter writer = new StreamWriter(strFile))
                foreach (ProxyItem item in this)
                    writer.WriteLine(item.ToString());
        }

        public void Save(string strFile)
        {
            using (StreamWriter writer = new StreamWriter(strFile))
            {
                writer.WriteLine("<ProxyList>");
                foreach (ProxyItem item in this)
                    writer.WriteLine(item.ToXML());
                writer.WriteLine("</ProxyList>");
            }
        }

        /// <summary>
        /// Reads a list that Save wrote; a missing file loads nothing.
        /// </summary>
        public void Load(string strFile, bool bTrial, int nCount)
        {
            if (!File.Exists(strFile))
                return;
            XmlDocument doc = new XmlDocument();
            doc.Load(strFile);
            int nAdded = 0;
            foreach (XmlElement element in doc.DocumentElement.SelectNodes("Proxy"))
            {
                if (bTrial && nCount + nAdded >= TrialMaximum)
                    break;
                Add(ProxyItem.FromXML(element));
                nAdded++;
            }
        }
    }
}
