/// <summary>
/// KOR is 0 and ENG 1: indexes for atlases and "KOR:ENG" halves.
/// </summary>
public enum Language { KOR, ENG }
