/*
 * Static file helpers for the merge: two list a folder's top-level files by a fixed set of
 * extensions, one copies files into a folder under their own names, and one rewrites the
 * ProjectPath in a ProjectSettings.xml there so it points at Project.drw in that folder.
 * CopyFilesAndRemap chains the copy and the rewrite.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Xml;
using TORLATIX.Core;

namespace TORLATIX.ValvaRia.Merger
{
    public static class MergerEx
    {
        /// <summary>
        /// A file without an extension yields "*" and matches nothing; the whole extension must
        /// match, so "a.JPG" is kept and "a.jpeg" is not.
        /// </summary>
        public static List<string> GetValvaRiaDrawFiles(string path)
        {
            // The extension is lowercased, so matching against the list ignores case; it must equal
            // one entry of the list. Only the top level of the folder is searched.
            return (from s in Directory.GetFiles(path) where "*.jpg,*.png,*.xml,*.drw".Split(',').Contains("*" + Path.GetExtension(s).ToLowerInvariant()) select s).ToList();
        }
        /// <summary>
        /// Same filter as GetValvaRiaDrawFiles with another extension list; TopDirectoryOnly gives
        /// the same depth as the one-argument call.
        /// </summary>
        public static List<string> GetValvaRiaCleverScanFiles(string path)
        {
            return (from s in Directory.GetFiles(path,"*",SearchOption.TopDirectoryOnly) where "*.jpg,*.mp4,*.xml,*.x3d,*.dxf,*.ini,*.xyz".Split(',').Contains("*" + Path.GetExtension(s).ToLowerInvariant()) select s).ToList();
        }
        public static void CopyFiles(IEnumerable<string> filePaths,string dstDirPath)
        { 
            foreach (var file in filePaths)
            {                
                // Only the file name is kept, so two sources with the same name target the same
                // destination path.
                var dstFilePath = Path.Combine(dstDirPath,Path.GetFileName(file));
                CoreLib.CopyFileUI(file,dstFilePath,true);

            }
        }
        public static void CopyFilesAndRemap(IEnumerable<string> filePaths, string dstDirPath)
        {
            CopyFiles(filePaths, dstDirPath);
            // The copy runs first, so a ProjectSettings.xml among the copied files is the one
            // rewritten.
            RemapDrawingPathTo(dstDirPath);
        }


        public static void RemapDrawingPathTo(string destDirPath)
        {
            var destFile = Path.Combine(destDirPath, "ProjectSettings.xml");
            if(!File.Exists(destFile))
            {
                return;
            }

            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs or entities referenced by the file are not loaded.
            doc.XmlResolver = null;
            doc.Load(destFile);
            var projectSettings = doc.SelectSingleNode("ProjectSettings");
            if (projectSettings != null)
            {
                var projectPathNode = projectSettings["ProjectPath"];
                if(projectPathNode != null)
                {
                    // For destDirPath D:\Site the node becomes D:\Site\Project.drw, whether or not
                    // that file exists.
                    projectPathNode.InnerText = Path.Combine(destDirPath, "Project.drw");
                }
            }
            // The file is saved even when neither node was found, so it is written back even when
            // nothing changed.
            doc.Save(destFile);
        }
    }
}
