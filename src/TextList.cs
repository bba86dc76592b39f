/*
 * Reads the embedded text table once, on the first GetText call, and caches each row's two texts
 * by id.
 */
using UnityEngine;
using System.Collections;
using System.IO;

// Texts by id from Data/TextTable.txt ("id<tab>KOR<tab>ENG"), shipped inside Game.dll.
public static class TextList {
	static Hashtable m_Table;

	public static string GetText(int id, Language language) {
		if (m_Table == null) {
			m_Table = new Hashtable();
			StreamReader reader = new StreamReader(typeof(TextList).Assembly.GetManifestResourceStream("TextTable.txt"));
			// The first line is a header and is skipped.
			reader.ReadLine();
			string line;
			while ((line = reader.ReadLine()) != null) {
				string[] cols = line.Split('\t');
				m_Table[int.Parse(cols[0])] = new string[] { cols[1], cols[2] };
			}
		}
		// language picks the column: 0 the first text, 1 the second. An unknown id throws.
		return ((string[])m_Table[id])[(int)language];
	}
}
