/*
 * Wraps file access under one folder inside Unity's persistent data path, which the constructor
 * creates if it is absent. Every method turns its relative argument into a full path through
 * ComputePath and checks that it exists before reading. A missing target gives an empty string, a
 * null texture or an empty dictionary instead of an exception.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class ExternalResources
{

    #region MER
    // Getter
    public string RootPath { get { return m_RootPath; } }
    // Attribut
    private string m_RootPath = "";
    // Methode
    public ExternalResources(string _dirName = "ExternalResources")
    {
        // The folder name is joined with "/", so with the default name the root is
        // persistentDataPath/ExternalResources.
        m_RootPath = Application.persistentDataPath + "/" + _dirName;

        if (!Directory.Exists(m_RootPath))
        {
            Directory.CreateDirectory(m_RootPath);
        }
    }
    public string ComputePath(string _path)
    {
        // The path is not normalised: "a/b.txt" becomes root/a/b.txt, and a leading slash in _path
        // gives a doubled separator.
        return m_RootPath + "/" + _path;
    }
    #endregion

    public string ReadAllText(string _path)
    {
        string str = "";

        string pathComp = ComputePath(_path);
        if (File.Exists(pathComp))
        {
            str = File.ReadAllText(pathComp);
        }
        else
        {
            Debug.Log("ExternalResources error -> ReadAllText : " + pathComp + " : does not exist");
        }

        return str;
    }

    public Texture2D LoadImage(string _path)
    {
        Texture2D tex = new Texture2D(2, 2); // Create a placeholder size (can be any sort)
        string pathComp = ComputePath(_path);
        if (File.Exists(pathComp))
        {
            // Read pic as Byte[@]
            byte[] fileData = File.ReadAllBytes(pathComp);
            // Texture2D.LoadImage replaces the 2x2 placeholder size with the decoded image's own
            // size.
            tex.LoadImage(fileData);            // Convert Byte[@] in Texture2D
            tex.name = Path.GetFileNameWithoutExtension(pathComp); // Name of file.ext (just name)
        }
        else
        {
            // A missing file yields null without a log line, unlike ReadAllText and ReadAllDir.
            tex = null;
        }

        return tex;
    }

    public Dictionary<string, string> ReadAllDir(string _path)
    {
        Dictionary<string, string> dico = new Dictionary<string, string>();
        string pathcomp = ComputePath(_path);
        if (Directory.Exists(pathcomp))
        {
            // Only .txt files directly in that folder are read, not files in its subfolders.
            List<FileInfo> lFInfo = new DirectoryInfo(pathcomp).GetFiles("*.txt").ToList<FileInfo>();
            for (int iDic = 0; iDic < lFInfo.Count; iDic++)
            {
                // Keys are absolute file paths, not paths relative to the root, and each whole
                // file's text is held in memory.
                dico.Add(lFInfo[iDic].FullName, File.ReadAllText(lFInfo[iDic].FullName));
            }
        }
        else
        {
            Debug.Log("ExternalResources error -> ReadAllDir : " + pathcomp + " : does not exist");
        }
        return dico;
    }

    public bool ContainFile(string _path)
    {
        string pathcomput = ComputePath(_path);

        return File.Exists(pathcomput);
    }

    public bool ContainDir(string _path)
    {
        string pathcomput = ComputePath(_path);

        return Directory.Exists(pathcomput);
    }
}
