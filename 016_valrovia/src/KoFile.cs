/*
 * Stores one handwritten sample per text file and reads it back. Info.ToString writes a version
 * tag, then the strokes as counted lines of "(x,y)" points, then the recognition fields, and
 * Info.Parse reads that layout and re-centres the points as it goes. KoFile itself lists sample
 * files under a Data folder beside the application data path and names saved files from the target
 * letter, the readability and the current time.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System;
using System.Globalization;

public class KoFile
{
	public List<string> m_LFiles;
	
	public KoFile()
	{
	}

	public static string m_LastSavedFileName="";
    public class Info
    {
        /// <summary>
        /// Written as the first line; Parse uses its presence to decide whether the two trailing
        /// target fields exist.
        /// </summary>
        static public string Version = "V1";
        public List<List<Vector2>> m_LLPnt = new List<List<Vector2>>();
        public bool m_LetterFound;
        public string m_NameLetterFound = "";
        /// <summary>
        /// The default "-1" is not empty, so SaveInfo names such files from it rather than with
        /// "Nope_".
        /// </summary>
        public string m_NameLetterTarget = "-1";
        public float m_ScaleLetterFound;
        public DateTime m_TimeOfWriting;
        public int m_ReadabilityTarget;

        public override string ToString()
        {
            string R = "";

            R += Version + "\r\n";

            R += m_LLPnt.Count.ToString() + "\r\n";
            for (int i = 0; i < m_LLPnt.Count; i++)
            {
                R += m_LLPnt[i].Count.ToString() + "\r\n";
                for (int j = 0; j < m_LLPnt[i].Count; j++)
                {
                    if (j != 0)
                        R += ";";
                    R += "(";
                    // The "#.0000" format drops a zero integer part, e.g. 0.5 becomes ".5000" and
                    // 12.34567 becomes "12.3457"; the invariant culture keeps '.' as the
                    // separator, which Parse expects.
                    R += m_LLPnt[i][j].x.ToString("#.0000", CultureInfo.InvariantCulture);
                    R += ",";
                    R += m_LLPnt[i][j].y.ToString("#.0000", CultureInfo.InvariantCulture);
                    R += ")";
                }
                R += "\r\n";
            }

            R += m_LetterFound.ToString() + "\r\n";
            R += m_NameLetterFound + "\r\n";
            R += m_ScaleLetterFound.ToString(CultureInfo.InvariantCulture) + "\r\n";
            // Written here and parsed later with the current culture, so both ends must share the
            // same culture.
            R += m_TimeOfWriting.ToString() + "\r\n";

            R += m_NameLetterTarget + "\r\n";
            R += m_ReadabilityTarget.ToString() + "\r\n";


            return R;
        }

        public string RemoveSlashR(string Src)
        {
            // Removing every '\r' lets Parse split CRLF files on '\n' alone.
            string R = "";
            for (int i = 0; i < Src.Length; i++)
            {
                if (Src[i] != '\r')
                    R += Src[i];
            }
            return R;
        }

        public void MoveLetter(float _X, float _Y)
        {
            for (int i = 0; i < m_LLPnt.Count; i++)
            {
                for (int j = 0; j < m_LLPnt[i].Count; j++)
                {
                    Vector2 pnt = m_LLPnt[i][j];
                    pnt.x += _X;
                    pnt.y += _Y;
                    m_LLPnt[i][j] = pnt;
                }
            }
        }

        public void Parse(string Src)
        {
            char[] delimiterChars1 = { '\n' };
            char[] delimiterChars2 = { ';' };
            char[] delimiterChars3 = { '(', ')', ',', ';' };

            Src = RemoveSlashR(Src);
            string[] lines = Src.Split(delimiterChars1);

            int idx = 0;

            string lineOne = lines[idx];
            // Files without the version line start directly with the stroke count and keep the
            // default target fields.
            if (lineOne == "V1")
                idx++;

            int nbCurve = int.Parse(lines[idx++]);
            m_LLPnt.Clear();
            Vector2 middle = Vector2.zero;
            int nbValue = 0;

            for (int i = 0; i < nbCurve; i++)
            {
                int nbPnt = int.Parse(lines[idx++]);
                List<Vector2> lPnt = new List<Vector2>();
                string[] pnt = lines[idx++].Split(delimiterChars2);
                // A mismatch is only logged; the loop still reads nbPnt entries, so a line with
                // fewer fields than declared throws.
                if (pnt.Length != nbPnt)
                {
                    Debug.Log("Error in reading NbPnt NbPnt = " + nbPnt + " Pnt.Lentgh = " + pnt.Length);
                }

                for (int j = 0; j < nbPnt; j++)
                {
                    // Splitting "(1.5,2.0)" on the brackets and comma yields "", "1.5", "2.0", "",
                    // hence indices 1 and 2.
                    string[] value = pnt[j].Split(delimiterChars3);
                    Vector2 point;
                    point = new Vector2(float.Parse(value[1], CultureInfo.InvariantCulture), float.Parse(value[2], CultureInfo.InvariantCulture));
                    middle.x += point.x;
                    middle.y += point.y;
                    nbValue++;
                    lPnt.Add(new Vector2(point.x, point.y));
                }
                m_LLPnt.Add(lPnt);
            }

            // Moves the mean of all points to (-2, 10); for example, a mean of (100, 50) gives an
            // offset of (-102, -40).
            MoveLetter(-middle.x/nbValue-2.0f, -middle.y/nbValue+10.0f);

            m_LetterFound = bool.Parse(lines[idx++]);
            m_NameLetterFound = lines[idx++];
            m_ScaleLetterFound = float.Parse(lines[idx++], CultureInfo.InvariantCulture);
            m_TimeOfWriting = DateTime.Parse(lines[idx++]);
            if (lineOne == "V1")
            {
                m_NameLetterTarget = lines[idx++];
                m_ReadabilityTarget = int.Parse(lines[idx++]);
            }
        }

    }

    
    public string GetDir()
    {
        if (Application.dataPath.Contains(".app"))
        {
            // Goes up two levels when the data path contains ".app" and one level otherwise, e.g.
            // "/G/X.app/Contents" resolves to "/G/Data".
            return Application.dataPath + "/../../Data";
        }
        else
        {
            return Application.dataPath + "/../Data";
        }
    }
    
    public void StartFiles(string _DirName)
    {
        // The list is filled once; later calls, even with another directory, keep the earlier list
        // until it is emptied.
        if (m_LFiles == null || m_LFiles.Count == 0)
        {
            m_LFiles = new List<string>();
            string[] files = null;
            string fullDirName = GetDir();
            fullDirName = fullDirName + "/" + _DirName;
            if (!Directory.Exists(fullDirName))
            {
                Debug.Log("Directory inexistant: " + fullDirName);
                return;
            }
            
            files = Directory.GetFiles(fullDirName);
            for (int i = 0; i < files.Length; i++)
            {
                if (!files[i].Contains("DS_Store")) // Le fichier vérolé qui joue des tours
                    m_LFiles.Add(files[i]);
            }
        }
    }

    public void SaveInfo(string _DirName, Info _Info)
    {
        string info = _Info.ToString ();
        string fileName = "";
        if (_Info.m_NameLetterTarget != "")
        {
            fileName = _Info.m_NameLetterTarget;
            // Readability uses "#.0", so 1 gives "1.0" and 0 gives ".0"; spaces, slashes and
            // colons in the timestamp are then replaced by underscores.
            fileName += "_" + _Info.m_ReadabilityTarget.ToString("#.0") + "_";
        }
        else
            fileName += "Nope_";

        fileName += DateTime.Now.ToString ();
        fileName = fileName.Replace (" ", "_");
        fileName = fileName.Replace ("/", "_");
        fileName = fileName.Replace (":", "_");
        // This field is static, so it holds the last path saved by any KoFile instance.
        m_LastSavedFileName = GetDir () + "/" + _DirName + "/" + fileName + ".txt";
        SaveTxtInFile (info, m_LastSavedFileName);
    }

    /// <summary>
    /// StreamWriter overwrites an existing file, and the directory must already exist.
    /// </summary>
    public static void SaveTxtInFile(string _Txt, string _FileName)
    {
        // Create or open a file for writing
        using(var fileStream = new StreamWriter(_FileName))
        {
             fileStream.Write(_Txt);
        }
    }
    
    public static string ReadTxtInFile(string _FileName)
    {
        // Open a file for reading
        using(var fileStream = new StreamReader(_FileName))
        {
             return fileStream.ReadToEnd();
        }
    }
}
