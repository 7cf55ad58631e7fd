using System.Collections.Generic;
using System.IO;
// This is only a temporary translation parser
public class TranslationParser {
	/// <summary>
	/// Lines starting with "#" or "//" are skipped, as are blank ones. Each remaining line is split
	/// at its first "=".
	/// </summary>
	internal static Dictionary<string,string> parse(string text)
	{
		var dictionary = new Dictionary<string,string>();
		var reader     = new StringReader(text);

		while(true)
		{
			var line = reader.ReadLine();
			if(line == null)
				break;

			if(line.StartsWith("#")) continue;
			if(line.StartsWith("//")) continue;
			if(line.Trim().Length == 0) continue;

			var splits = SplitLine(line);

			// A line with no "=" is logged and skipped.
			if(splits.Length != 2)
			{
				UnityEngine.Debug.Log("Failed to parse <" + line + ">");
			}

			else
			{
				// Add throws on a duplicate key right after the log, so a repeated key aborts the
				// whole parse.
				if(dictionary.ContainsKey(splits[0]))
				{
					UnityEngine.Debug.Log("Key already in dictionnary : " + splits[0] );
				}
				// On remplace "\n" par le vrai caractere "\n" : saut de ligne
				dictionary.Add(splits[0], splits[1].Replace("\\n", "\n"));
			}
		}
		return dictionary;
	}

	/// <summary>
	/// Only the first "=" splits, so values may contain "=": "a=b=c" gives "a" and "b=c".
	/// </summary>
	internal static string[] SplitLine(string str)
	{
		var splitIndex = str.IndexOf('=');
		if(splitIndex == -1)
			return new string[0];
		return new string[]{ str.Substring(0,splitIndex), str.Substring(splitIndex+1) };
	}
}
