using UnityEngine;
using System.Collections;

public static class ChangeLanguagePack {
	public static Language language = Language.KOR;
	// Tip atlas per language; set by the scene.
	public static UIAtlas[] m_Atlas = new UIAtlas[2];
	// Grade names per ten levels, "KOR:ENG".
	static string[] m_LevelNames = { "초보:Rookie", "중수:Racer", "고수:Expert", "달인:Master" };

	public static string GetText(TextType type) {
		return TextList.GetText((int)type, language);
	}

	public static UIAtlas GetAtlas() {
		return m_Atlas[(int)language];
	}

	public static string GetLevelString(int level) {
		return m_LevelNames[System.Math.Min((level - 1) / 10, m_LevelNames.Length - 1)].Split(':')[(int)language];
	}
}
