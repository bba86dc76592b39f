/// <summary>
/// One AI rival chosen by LoadingMain.GetAICarSetting.
/// </summary>
[System.Serializable]
public class AISetting {
	public int ais_id;
	public string ais_name;
	public string ais_modelName;
	public int[] ais_parts;
	public string ais_color;
	public int ais_stage;
	public string ais_pattern;
	public int ais_addHandling;
}
