/*
 * Builds the race-start scene while a blinking loading label and a random tip are shown, then
 * hands the assembled cars and stage over to the next scene. Start reads the chosen stage, mode
 * and user data from SharedData and runs two coroutines side by side. LoadStage finds the stage's
 * start markers, then starts one LoadCar for the player and up to three car loads for rivals, each
 * loading a car scene additively and parenting its root under m_LoadedCar. NextLevel polls that
 * parent's child count and only switches scenes once every expected car has arrived. Rival cars
 * are built from the static string tables, which are parsed on each call by the AI helper methods.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;


//상태, 진행도, 선택데이타들을 얻어와서 그에 맞는 대기씬을 보여주고, 타이밍에 맞춰서 다음씬을 로드해준다.

[Serializable]
public class LoadingMain : MonoBehaviour
{
    //in scene object
    public GameObject  m_Loding;                   //object that display Loding
    public GameObject  m_LoadedCar;                //object that child of loaded car game object
	/// <summary>
	/// Filled by LoadStage with each stage child named Position_Start, in child order. Index 0 is
	/// the player's grid slot and 1 to 3 the rivals', so the stage needs at least four such markers
	/// unless observer mode is on.
	/// </summary>
	public ArrayList   m_CarPositions = new ArrayList();           //ArrayList that have 4 position transform
    public UILabel     m_TipString;                //object that display tip
    public TextType[]  m_TipStringArray;           //tip string array.
    public UISprite  m_ModeSprite;
    /// <summary>
    /// Indexed directly by the integer selectedMode value, so it needs one entry per mode number.
    /// </summary>
    public string[]    m_ModeSpriteNames;

    //in stage object
    public GameObject  m_Stage;                    //object that display stage
    public UILabel     m_StageString;              //object that display stage
    public UILabel     m_StageShadowString;        //object that display stage
    public UISprite  m_BackgroundTexture;        //object that display stage background
    public TextType[]  m_StageNames;               //object that display stage text.
    public string[]    m_StagePrefabNames;         //object that display stage config string.
    /// <summary>
    /// Indexed by GetStageName, so its order has to follow m_StagePrefabNames and m_StageNames.
    /// </summary>
    string[] m_BackgroundName = {"smart_exciting","speed_dream","smart_forest","speed_rally","smart_circus","speed_icecream","smart_square","speed_sky"};    

	//exchange resource names.
	public string[]    m_SmartCarType;
	/// <summary>
	/// Searched with the same index as m_SmartCarType by GetCarTypeIdx, so the two lists are
	/// matched by position.
	/// </summary>
	public string[]    m_SpeedCarType;
	
    public UISprite    m_TipSprite;           //Tip sprites.
    public string[]    m_TipSprites;
    
    //shared data
    public SharedData  m_SharedData;               //data from saved previous scene and shared in difference scene.
   
    //effect
    public float       m_FlipTime = 0.5f;
    /// <summary>
    /// Blink phase for m_Loding. True means the label is showing and will be hidden when m_FlipTime
    /// reaches zero.
    /// </summary>
    public bool        m_FlipLodingText = true;

//	Get AI datas
	[System.NonSerialized]
	public static string[] aiModelName   = {"Morning","Ray","Pride","K3","Soul","K5","SportageR","SorentoR","Mohave","K7","K9","GT"};
	/// <summary>
	/// Maps a rival car index, the same index used for aiModelName, to the car type passed to
	/// CarParts.SetParts and to aiCustomColorID. LoadStage also reverses it with Array.IndexOf to
	/// turn a server car ID into that index. For example, 0 sits at position 3, so ID 0 gives index
	/// 3.
	/// </summary>
	[System.NonSerialized]
	public static int   []	aiPartType	 = {  2 ,  3 ,  6 ,  0 , 11 ,  1 ,  5 ,  4 , 10 ,  8 ,  9 ,  7  };
	/// <summary>
	/// Looked up by car type, meaning aiPartType[car index], not by car index. It gives the part ID
	/// applied when a rival uses a custom RGB colour.
	/// </summary>
	[System.NonSerialized]
	public static int   []	aiCustomColorID = {405, 415, 425, 435, 445, 455, 465, 475, 485, 495, 429, 469};
	/// <summary>
	/// One entry per car index. Each entry holds four stage-band variants split by '|', and each
	/// variant holds one display name per language split by ':', chosen with
	/// ChangeLanguagePack.language.
	/// </summary>
	[System.NonSerialized]
	public static string[]  aiTypeName   = {"Picanto:Picanto|突基:Dolki|可爱:Aruru|要:Yaohoh",
                                            //모닝
											"Ray:Ray|人迹:Range|莱峰:Rayboong|愿心:Wind",
                                            //레이
											"Rio:Rio|巧克力:Chopi|赫迪:Hati|大溜:Pero",
                                            //리오
                                            "K3:Optima|爱情故事:ILUVS|佩德罗:Pedro|红筹股:Redmil", 
                                            //K3
                                            "Soul:Soul|默邱利:Mercuric|马里奥:Mario|棋路:Chiru",
                                            //소울
                                             "K5:Optima|黑手党:Mafia|伏特:Bolt|鲁尼:Rooni",
                                             "SportageR:SportageR|披头士:Beatles|朱鸟:Horus|德斯迪:Dusty", 
                                            //스포티지
                                             "SorentoR:SorentoR|麒麟:Ramu|赫克斯:Hex|铜鼓:Drum", 
                                            //쏘렌토
                                             "Borrego:Mohave|八路:Baru|警察:Police|玄武:Kupa",
                                              //보헤미안
                                            "Cadenza:Cadenza|利奥:Rio|里尼:Rini|井探:Chau",
                                            //K7
                                            "K9:Quoris|兆:Megamic|薄荷:Mintman|火控球的:Fireballer",
                                            //K9
                                            "GT:GT|厘米:Kurimi|杀手:Bleed|回送:Eco"};
	/// <summary>
	/// One entry per car index with four stage bands split by '|'. Each band lists five slot part
	/// names split by ':', where slot i is looked up in aiPartNames[i]. "." is the first name of
	/// every slot list and maps to -1, meaning no part. aiPartsColor below uses the same car and
	/// band layout, holding either a plain colour part ID or "-1:" followed by three RGB
	/// components.
	/// </summary>
	[System.NonSerialized]
	public static string[]  aiPartsSetting = {".:.:.:.:.|프리덤:.:브레이브:.:스파이더|.:스톰:.:데빌윙:버블하트|레인저:바벳:엑스헤일:k군의 모자:크로우",
                                              // 모닝
											 ".:.:.:.:.|재스퍼:.:.:서펜트:스파크|히어로:뮤리츠:브레이브:엔젤윙:볼트|자벨린:이클립스:아스트로:샤크레일:페블스",
                                              // 레이                                               
											  ".:.:.:.:.|.:.:.:사이렌:크림소다|로터스:스톰:아스트로:엔젤윙:버블하트|레인저:뮤리츠:엑스헤일:로켓맨:팝핑스타",
                                              //리오
											  ".:스톰:.:.:블랙치크|.:플루토:님부스:.:컬러드롭스|레인저:.:.:알바트로스:스타더스트|코드레드:코스모스:아스트로:톱스피너:카붐",
                                               //K3
											  ".:.:.:.:리니어화이트|레인저:.:.:셔플:일레븐스포츠|프리덤:이클립스:엑스헤일:로켓맨:투페이스|레인저:칼레이도:아스트로:브이사인:버블하트",
                                              //소울
                                              ".:오페라:.:.:k레이서|히어로:.:.:엔젤윙:스파이더|프리덤:건메탈:.:.:볼트|히어로:.:아스트로:후각센서:인디언캣",
                                              ".:플라워:.:.:롤리팝|.:.:.:데빌윙:버닝트레일|레인저:매그넘:실버블래스터:셔플:챔피언스|자벨린:오페라:엑스헤일:엔젤윙:스타더스트",
                                              //스포티지
                                              ".:.:.:.:스타더스트|.:.:.:.:챔피언스|레인저:코스모스:실버블래스터:.:레인보우리프|자벨린:오페라:엑스헤일:로켓맨:파이어볼",
                                              // 쏘렌토
                                              ".:.:.:.:쏘쏘|.:코스모스:.:.:아이러브도넛|자벨린:헤일로:.:사이렌:너티보이|재스퍼:.:엑스헤일:바람개비:팝핑스타",
                                              // 보헤미안
                                              ".:바벳:.:.:인디언캣|프리덤:.:.:바람개비:스피드어웨이|히어로:매그넘:엑스헤일:데빌윙:투페이스|재스퍼:뮤리츠:님부스:엔젤윙:오리엔트",
                                              //K7
                                              ".:스톰:.:.:버닝트레일|.:헤일로:.:엔젤윙:모노크롬|프리덤:.:엑스헤일:톱스피너:일레븐스포츠|글로리:슈리켄:님부스:데빌윙:파이어볼",
                                              // K9
                                              ".:매그넘:.:.:스파크|.:.:.:브이사인:인디언캣|프리덤:이클립스:.:데빌윙:스프린터|히어로:이클립스:엑스헤일:후각센서:버닝트레일"};
                                              // GT
	[System.NonSerialized]
	public static string[]  aiPartsColor   = {"421|-1:1 0.3374837 0.6679716|-1:1 0.8580305 0|-1:1 0 0",
                                                 // 모닝
												 "431|433|-1:1 1 1|-1:1 1 1",
                                                 //레이
												 "461|-1:1 1 1|-1:1 0 0.6124802|-1:0.4000258 0 0.5191096",
                                                 //리오
												 "401|-1:0.1305209 0.07192446 0.1944151|403|-1:1 1 1",
                                                 //K3
												 "-1:1 0 0|-1:0 0.3171267 1|-1:0.01662341 0.1917093 0|-1:1 0 0.6124802",
                                                 //소울
												 "-1:1 1 1|-1:0 0 0|-1:1 1 1|-1:1 0.5008668 0",
                                                 //K5
												 "451|-1:0 0.1710144 1|-1:0 1 0.2055135|-1:0.3564241 1 0.9275151",
                                                 //스포티지
												 "441|-1:1 0.728153 0|-1:0.05627187 0 1|-1:0 0 0",
                                                 //쏘렌토
												 "409|-1:0 1 0.2055135|-1:1 1 1|-1:1 0.1274684 0",
                                                 //보헤미안
												 "481|-1:0 0.1275452 0.3486451|484|482",
                                                 //K7
												 "491|-1:0 0.8528727 1|494|-1:0 0 0",
                                                 //K9
												 "471|-1:1 1 1|-1:0.2620598 0.2026321 0.08560457|-1:0 0.8366376 1"};
                                                 //GT
	[System.NonSerialized]
	public static string[]  aiPartNames    = {".:레인저:재스퍼:프리덤:코드레드:히어로:로터스:글로리:자벨린",
												  ".:건메탈:바벳:플라워:스톰:뮤리츠:코스모스:오페라:슈리켄:블레이드:매그넘:헬릭스:플루토:헤일로:칼레이도:이클립스",
												  ".:실버블래스터:골드블래스터:브레이브:아스트로:님부스:엑스헤일",
												  ".:엔젤윙:데빌윙:스왈로:서펜트:펄화이트:하트비트:셔플:그레이스:알바트로스:샤크레일:브이사인:k군의 모자:후각센서:간식도넛:바람개비:로켓맨:사이렌:톱스피너",
                                                  ".:챔피언스:트윙클스타:볼트:러블리하트:롤리팝:쏘쏘:팝핑스타:크로우:파이어휠:버블하트:도트레일:페블스:파이어볼:k레이서:인디언캣:스피드어웨이:스프린터:버닝트레일:모노크롬:스파크:오리엔트:블랙치크:리니어화이트:썬더볼트:크림소다:일레븐스포츠:레인보우리프:스타더스트:스파이더:컬러드롭스:아이러브도넛:카붐:너티보이:비스트:투페이스:윈드슬램"};
	/// <summary>
	/// Parallel to aiPartNames: the j-th number in row i is the part ID for the j-th name in slot
	/// row i. Both rows start with "." / -1.
	/// </summary>
	[System.NonSerialized]
	public static string[]  aiPartNo       = {"-1:101:102:111:112:121:122:131:132",
	                                          "-1:21:22:23:24:25:26:27:28:29:30:31:32:33:34:35",
											  "-1:5:6:201:202:203:211",
											  "-1:1:2:301:302:303:304:305:306:307:308:321:322:323:324:325:326:327:328",
											  "-1:501:502:503:504:505:506:507:508:509:510:511:512:513:514:515:516:517:518:519:520:521:522:523:524:525:526:527:528:529:530:531:532:533:534:535:536"};
	/// <summary>
	/// Car indices a rival may be drawn from in each stage band. Later bands add more cars.
	/// </summary>
	[System.NonSerialized]
	public static string[]  aiTypeByStage = {"0,1,2,3,5",
											 "0,1,2,3,5,7,9",
											 "0,1,2,3,5,7,9,8",
											 "0,1,2,3,5,7,9,8,10,11"};
	/// <summary>
	/// One entry per stage band with three lanes split by '|', one per rival slot. In each lane the
	/// first four numbers are pattern weights summing to 100, and the fifth is the steering bonus.
	/// </summary>
	[System.NonSerialized]
	public static string[]  aiPatternByStage = {"100,0,0,0,0|100,0,0,0,0|100,0,0,0,0",
                                                // 1Stage
												"90,10,0,0,3|70,30,0,0,3|40,60,0,0,3",
                                                //2stage
												"60,30,0,10,6|30,60,0,10,6|20,30,0,50,6",
                                                //3stage
												"10,80,5,5,9|10,70,5,5,9|10,70,15,5,9"}; 
    
	/// <summary>
	/// Returns the colour spec for a car in a stage band, or an empty string when the car index is
	/// past the table. An empty string then splits into one element in LoadAICar, so int.Parse
	/// would receive it there.
	/// </summary>
	public virtual string GetAIPartColor(int index, int stage){
        if(index < aiPartsColor.Length)
        {
            string[] tempByStage = aiPartsColor[index].Split("|"[0]);
            return tempByStage[stage];
        }
        else
        {
            return string.Empty;  
        }
	}
	
	/// <summary>
	/// Every slot starts at -1, so slots whose name is "." or is not found stay empty. For each
	/// slot i, the name is matched in aiPartNames[i], and the number at the same position in
	/// aiPartNo[i] is copied. If the name is the fourth entry of slot 0, for example, the part is
	/// 111.
	/// </summary>
	public virtual int[] GetAIParts(int index, int stage){
		int[] parts = new int[5];
		parts[0] = -1;
		parts[1] = -1;
		parts[2] = -1;
		parts[3] = -1;
		parts[4] = -1;
		
        if(index < aiPartsSetting.Length)
        {
            string[] tempByStage = aiPartsSetting[index].Split("|"[0]);
            string[] slotNames = tempByStage[stage].Split(":"[0]);
            for(int i=0;i<slotNames.Length;i++){
                string[]  tmpPart = aiPartNames[i].Split(":"[0]);
                string[]  tmpNo   = aiPartNo[i].Split(":"[0]);
                
                for(int j=0;j<tmpPart.Length;j++){
                    if(slotNames[i].Equals(tmpPart[j])){
                        parts[i] = int.Parse(tmpNo[j]);
                        break;
                    }
                }
            }
        }
        
		return parts;
	}

	/// <summary>
	/// Reads only lane 0's fifth field, so all three rivals get the same steering bonus for a band.
	/// For band 1 that is 3, and for band 3 it is 9.
	/// </summary>
	public virtual int GetAIAddhandling(int stage)
	{
		int rand = UnityEngine.Random.Range(0,100);
		var lanes = aiPatternByStage[stage].Split("|"[0]);
		var fields = lanes[0].Split(","[0]);
		return int.Parse(fields[4]);
	}
	/// <summary>
	/// Picks a pattern index 0 to 3 by weighted chance from the lane's first four numbers, turned
	/// into running totals. Lane "90,10,0,0,3" gives totals 90,100,100,100. A roll of 95 fails the
	/// first range [0,90) and falls in [90,100), so it selects 1. If no range matches, 0 is
	/// returned.
	/// </summary>
	public virtual int GetAIPattern(int lane, int stage)
	{
		int rand = UnityEngine.Random.Range(0,100);
		int[] array = new int[4];
		int select = 0;
		int sum = 0;
		var lanes = aiPatternByStage[stage].Split("|"[0]);
		var weights = lanes[lane].Split(","[0]);
		for(int i=0;i<4;i++)
		{
			array[i] = int.Parse(weights[i]);
			if(i>0)
			{
				array[i] = array[i] + array[i-1];
			}
		}
		for(int i=0;i<4;i++)
		{
			if(rand>=sum && rand<array[i])
			{
				select = i;
				break;
			}
			sum = array[i];
		}
		
		return select;
	}
	/// <summary>
	/// Returns the whole lane string, weights and bonus included. CarControl receives this as
	/// m_AIPatternString.
	/// </summary>
	public virtual string GetAIPatternString(int lane, int stage)
	{
		var lanes = aiPatternByStage[stage].Split("|"[0]);
		return lanes[lane];
	}
	
	/// <summary>
	/// Levels 1 to 10, 11 to 20 and 21 to 30 give bands 0, 1 and 2. Anything else, including 0,
	/// negatives and levels above 30, falls into band 3.
	/// </summary>
	public virtual int Getais_stage(int level)
	{ 	// ai selected stage
		int stage;
		if(level > 0 && level <=10)
		{
			stage = 0;
		}
		else if(level > 10 && level <= 20)
		{
			stage = 1;
		}
		else if(level > 20 && level <= 30)
		{
			stage = 2;
		}
		else
		{
			stage = 3;
		}
		return stage;
	}
	/// <summary>
	/// Uniform draw over the band's list. Random.Range with int bounds excludes the upper bound, so
	/// every listed index can be drawn.
	/// </summary>
	public virtual int GetAIais_id(int stage)
	{	// pick a random ai car
		var ids = aiTypeByStage[stage].Split(","[0]);
		return int.Parse(ids[UnityEngine.Random.Range(0,ids.Length)]);
	}
	
	/// <summary>
	/// Builds one rival from the player's level. The level picks the band, a distinct car is drawn,
	/// and its name, parts, colour, pattern lane and steering bonus are read from the tables for
	/// that band. isSmart adds "SM" to the model name, and that name is both the scene LoadAICar
	/// loads and the object it then finds.
	/// </summary>
	public virtual AISetting GetAICarSetting(int level, int lane, int[] exclusive, bool isSmart)
	{
		var loop = true;
		int stage = Getais_stage(level);
		int ais_id = 0;
		// Redraws until the id is not in exclusive. The -1 placeholders never match. If every id
		// for the band were excluded, this would never end; the smallest band has five ids and at
		// most three are excluded.
		while(loop)
		{
			loop = false;
			ais_id = GetAIais_id(stage);
			for(int i =0; i< exclusive.Length;i++){
				if(ais_id == exclusive[i])
				{
					loop = true;
					break;
				}
			}
		}
			
		AISetting setting = new AISetting();
		var   namesByStage = aiTypeName[ais_id].Split("|"[0]);
        setting.ais_id          = ais_id;
		setting.ais_name        = namesByStage[stage].Split(":"[0])[(int)ChangeLanguagePack.language];
		setting.ais_modelName   = aiModelName[ais_id];
		setting.ais_parts       = GetAIParts(ais_id, stage);
		setting.ais_color       = GetAIPartColor(ais_id, stage);
        setting.ais_stage       = stage;
		setting.ais_pattern     = GetAIPatternString(lane, stage);
		setting.ais_addHandling = GetAIAddhandling(stage);
		if(isSmart)
			setting.ais_modelName += "SM";
		
		return setting;
	}
    
    /// <summary>
    /// The order matters: SharedData is fetched first because everything below reads it, and both
    /// coroutines start last so the labels are set before any loading work begins.
    /// </summary>
    public virtual void Start()
    {
        m_SharedData = (SharedData)GameObject.Find("/SharedData").GetComponent(typeof(SharedData));

        //request bonus factor
        smwww = gameObject.AddComponent<SMwww>();
        // The result arrives later through the method named here, GetBonusFactor, which stores the
        // kp and exp multipliers in SharedData.
        smwww.getBonusFactor(this.gameObject, "GetBonusFactor");

        //empty previous game scene date
        m_SharedData.setData("prevLevel", "loding");

        //set stage texture and text
        m_StageString.text = ChangeLanguagePack.GetText(m_StageNames[this.GetStageName((string)m_SharedData.getData("selectedStage"))]);
        // An unknown stage name makes GetStageName return 0, so the first stage's name and
        // background are shown rather than failing.
        m_StageShadowString.text = m_StageString.text = ChangeLanguagePack.GetText(m_StageNames[this.GetStageName((string)m_SharedData.getData("selectedStage"))]);
        m_BackgroundTexture.spriteName = m_BackgroundName[this.GetStageName((string)m_SharedData.getData("selectedStage"))];
                
        //set tip text.
        var selectedMode =  m_SharedData.getData("selectedMode");
     
        var randomNumber = 0;
        // selectedMode holds a boxed value, so Equals(0) is true only when an int 0 was stored.
        // Modes 0 and 2 use the 13-entry tip set, and every other mode uses the 7-entry set.
        if(selectedMode.Equals(0) || selectedMode.Equals(2))
        {
            // The image and text arrays are parallel, so one random index keeps the picture and
            // its caption matched.
            randomNumber = UnityEngine.Random.Range(0, smTipImg.Length);
            m_TipSprite.spriteName = smTipImg[randomNumber];
            m_TipString.text = ChangeLanguagePack.GetText(smTipTextType[randomNumber]);
        }
        else
        {
            randomNumber = UnityEngine.Random.Range(0, spTipImg.Length);
            m_TipSprite.spriteName = spTipImg[randomNumber];
            m_TipString.text = ChangeLanguagePack.GetText(spTipTextType[randomNumber]);
        }       
       
        m_TipSprite.MakePixelPerfect();
        
        //set mode sprite

        m_ModeSprite.spriteName = m_ModeSpriteNames[(int)m_SharedData.getData("selectedMode")];        
       
        //start me, should start methods that working while loading, before load stage
        StartCoroutine("LoadStage", m_SharedData.getData("selectedStage"));
        // Runs beside LoadStage and waits on the cars that LoadStage starts, so the two only share
        // state through m_LoadedCar's children.
        StartCoroutine("NextLevel");
    }

    /// <summary>
    /// Parallel to smTipTextType: entry n of each belongs together.
    /// </summary>
    string[] smTipImg = {"tip_01","tip_02","tip_03","tip_04","tip_05","tip_06","tip_07","tip_08","tip_09","tip_10","tip_11","tip_12","tip_13"};
    TextType[] smTipTextType = {TextType.TIP_01, TextType.TIP_02, TextType.TIP_03, TextType.TIP_04, TextType.TIP_05, TextType.TIP_06, TextType.TIP_07, TextType.TIP_08, TextType.TIP_09, TextType.TIP_10, TextType.TIP_11, TextType.TIP_12, TextType.TIP_13};

    /// <summary>
    /// Parallel to spTipTextType. It is a shorter set whose later entries skip numbers.
    /// </summary>
    string[] spTipImg = {"tip_01","tip_02","tip_03","tip_04","tip_12","tip_13","tip_14"};
    TextType[] spTipTextType = {TextType.TIP_01, TextType.TIP_02, TextType.TIP_03, TextType.TIP_04, TextType.TIP_12, TextType.TIP_13, TextType.TIP_14};

    SMwww smwww;

    /// <summary>
    /// Expects "kp:exp" as two integers, so "2:3" stores a kpFactor of 2 and an expFactor of 3. A
    /// null or empty reply falls back to 1 for both.
    /// </summary>
    public virtual void GetBonusFactor(string factor)
    {
        if(string.IsNullOrEmpty(factor))
        {
            m_SharedData.setData("kpFactor", 1);
            m_SharedData.setData("expFactor", 1);
        }
        else
        {
            var splits = factor.Split(":"[0]);
            m_SharedData.setData("kpFactor", int.Parse(splits[0]));
            m_SharedData.setData("expFactor", int.Parse(splits[1]));
        }
    }
   
    //when this empty gameobject be updated, we flip the loding image and text.
    public virtual void Update()
    {
        // The label stays visible for 0.5 s, then hidden for 0.3 s, repeating until the scene
        // changes.
        m_FlipTime -= Time.deltaTime;
         if(m_FlipTime <=0 )
         {
             if(m_FlipLodingText)
             {
                 m_Loding.active = false;
                 m_FlipTime = 0.3f;
                 m_FlipLodingText = false;
             }
             else
             {
                 m_Loding.active = true;
                 m_FlipTime = 0.5f;
                 m_FlipLodingText = true;
             }
         }
    }
   
    public virtual IEnumerator LoadStage(string stage)
    {
        // When an old stage object exists, it is removed and the stage scene is loaded again
        // additively. Otherwise the stage already in the scene, named LoadedStage, is used as is.
        var oldLoadStage = GameObject.Find("OldLoadedStage");
        if(oldLoadStage != null)
        {
            Destroy(oldLoadStage);
            AsyncOperation async = Application.LoadLevelAdditiveAsync(stage);
            while(!async.isDone)
                yield return null;
        }
        
        // The stage must have children named Effect and Position. FindChild returning null here
        // would throw on .gameObject.
        m_Stage = GameObject.Find("LoadedStage");
        GameObject checkObj;
        int        childCount;
        checkObj = m_Stage.transform.FindChild("Effect").gameObject;     //Effect object find
        childCount = checkObj.transform.GetChildCount();				//Count childs
        FountainManager fountain = null;
        for (int i = 0; i < childCount; i++)
        {
            GameObject obj = checkObj.transform.GetChild(i).gameObject;	
            if (obj.name.Equals("Ef_Event_Fountain_01"))
            {
                fountain = (FountainManager)obj.GetComponent(typeof(FountainManager));
                break;
            }
        }
        // Only the first child named Ef_Event_Fountain_01 is stopped. A stage without it is
        // skipped.
        if(fountain != null) fountain.StopFountain();

        checkObj = m_Stage.transform.FindChild("Position").gameObject;    //Position object find
        childCount = checkObj.transform.GetChildCount();				//Count childs
        for (int i = 0; i < childCount; i++)
        {
            GameObject obj = checkObj.transform.GetChild(i).gameObject;	
            if(obj.name.Equals("Position_Start"))
                 m_CarPositions.Add(obj.transform);
        }

        var next = (string)m_SharedData.getData("nextScene");
        
		object userCarModel = null;
		// Trial mode, stored as int 1, swaps the player's own model for the trial model. LoadCar
		// then also skips the saved parts and ability for it.
		if(!m_SharedData.getData("trialMode").Equals(1))
		{
            userCarModel = m_SharedData.getData("CarModel");
		}
        else
		{	
            userCarModel = m_SharedData.getData("TrialModel");
		}
		
        var userName = m_SharedData.getData("NickName");
		// Only the yaw of each start marker is used, so cars sit level whatever the marker's tilt.
		StartCoroutine(LoadCar("user", (string)userName, (string)userCarModel, ((Transform)m_CarPositions[0]).position, new Vector3(0, ((Transform)m_CarPositions[0]).rotation.eulerAngles.y, 0)));

        bool observerMode = false;
        if(Convert.ToBoolean(m_SharedData.getData("ObserverMode")))
        {
            observerMode = true;
            SMDebug.Log("LoadingMain => ObserverMode mode -----------------True");
        }

        SMDebug.Log("model : "+userCarModel+" / "+this.GetCarTypeIdx((string)userCarModel));
        
        // In observer mode no rivals are created, and NextLevel waits for just the one car.
        if(!observerMode)
        {
            var userinfo = (Hashtable)m_SharedData.getData("UserInfo");
			int levelInt  = (int)userinfo["level"];
            
            AISetting[] aiSetting = new AISetting[3];
            
            // Holds car indices already taken; -1 never matches a drawn index. Slots 0 and 1 are
            // filled as rivals are drawn, and slot 2 by a mission rider.
            int[]  exclusive = {-1,-1,-1};
            // A mission's rider (joinAI "userid:car server id", the first of those joined by "/")
            // races in the third rival's place; its model is kept out of the draws.
            string[] rider = null;
            if(m_SharedData.getData("selectedMode").Equals(0))
            {
                kRacingDB database = (kRacingDB)m_SharedData.GetComponent(typeof(kRacingDB));
                // MissionNo is 1-based, so the list entry is MissionNo-1.
                string joinAI = (string)((Hashtable)database.GetMissionList()[(int)m_SharedData.getData("MissionNo")-1])["joinAI"];
                if(joinAI.Length > 0)
                {
                    rider = joinAI.Split('/')[0].Split(':');
                    // The user ID is replaced by that user's nickname, which becomes the rider
                    // car's display name.
                    rider[0] = (string)((Hashtable)database.GetUserInfo(rider[0])[0])["nickname"];
                    exclusive[2] = Array.IndexOf(aiPartType, int.Parse(rider[1]));
                }
            }
            // When the next scene is "test", rivals use the "SM" model variants. The two branches
            // are otherwise the same.
            if(string.Compare(next,"test")==0)
            {
                aiSetting[0] = GetAICarSetting(levelInt, 0, exclusive, true);
                // Recording each drawn index before the next draw keeps the three rivals on
                // different models.
                exclusive[0] = aiSetting[0].ais_id;
                StartCoroutine(LoadAICar(aiSetting[0],((Transform)m_CarPositions[1]).position, new Vector3(0, ((Transform)m_CarPositions[1]).rotation.eulerAngles.y, 0)));
            
                aiSetting[1] = GetAICarSetting(levelInt, 1, exclusive, true);
                exclusive[1] = aiSetting[1].ais_id;
                StartCoroutine(LoadAICar(aiSetting[1],((Transform)m_CarPositions[2]).position, new Vector3(0, ((Transform)m_CarPositions[2]).rotation.eulerAngles.y, 0)));
            
                if(rider == null)
                {
                aiSetting[2] = GetAICarSetting(levelInt, 2, exclusive, true);
                StartCoroutine(LoadAICar(aiSetting[2],((Transform)m_CarPositions[3]).position, new Vector3(0, ((Transform)m_CarPositions[3]).rotation.eulerAngles.y, 0)));
                }
            }
            else
            {
                aiSetting[0] = GetAICarSetting(levelInt, 0, exclusive, false);
                exclusive[0] = aiSetting[0].ais_id;
                StartCoroutine(LoadAICar(aiSetting[0],((Transform)m_CarPositions[1]).position, new Vector3(0, ((Transform)m_CarPositions[1]).rotation.eulerAngles.y, 0)));
            
                aiSetting[1] = GetAICarSetting(levelInt, 1, exclusive, false);
                exclusive[1] = aiSetting[1].ais_id;
                StartCoroutine(LoadAICar(aiSetting[1],((Transform)m_CarPositions[2]).position, new Vector3(0, ((Transform)m_CarPositions[2]).rotation.eulerAngles.y, 0)));
            
                if(rider == null)
                {
                aiSetting[2] = GetAICarSetting(levelInt, 2, exclusive, false);
                StartCoroutine(LoadAICar(aiSetting[2],((Transform)m_CarPositions[3]).position, new Vector3(0, ((Transform)m_CarPositions[3]).rotation.eulerAngles.y, 0)));
                }
            }
            // The rider takes grid slot 3 in place of a third drawn rival. It is loaded through
            // LoadCar as "ai", with its model picked by the index found from its server car ID.
            if(rider != null)
                StartCoroutine(LoadCar("ai", rider[0], aiModelName[exclusive[2]] + (string.Compare(next,"test")==0 ? "SM" : ""), ((Transform)m_CarPositions[3]).position, new Vector3(0, ((Transform)m_CarPositions[3]).rotation.eulerAngles.y, 0)));
        }
    }
   
    //wait for the loaded cars, then go next scene
    public virtual IEnumerator NextLevel()
    {
        // Four cars are expected: the player plus three rivals, either drawn or a rider. Each
        // finished load adds one child to m_LoadedCar, so the loop ends once all four are parented
        // there.
        var cnt = 4;
        if(Convert.ToBoolean(m_SharedData.getData("ObserverMode")))
            cnt = 1;
        while(m_LoadedCar.transform.GetChildCount() < cnt)
            yield return null;
        
        // Both the car parent and the stage must survive the scene switch below, or the next scene
        // would have no cars or track.
        DontDestroyOnLoad(m_LoadedCar);
		DontDestroyOnLoad(m_Stage);
		
		GameObject loadedSound = GameObject.Find("LoadedSound");
		if(loadedSound != null){
			Destroy(loadedSound);
		}
		
        var next = (string)m_SharedData.getData("nextScene");
        SMDebug.Log("nextScene : "+next);
        Application.LoadLevel(next);
    }
    
    public virtual IEnumerator LoadAICar(AISetting setting, Vector3 position, Vector3 rotation){

        // Each car model is its own scene. After the additive load, its root object is found by
        // that same model name.
        AsyncOperation async = Application.LoadLevelAdditiveAsync(setting.ais_modelName);
        while(!async.isDone)
            yield return null;
        
        //Find RootObject
        var car      = GameObject.Find(setting.ais_modelName);
        var carObj   = car.transform.FindChild("Car").gameObject;
		var carSound = (CarSound) carObj.GetComponent(typeof(CarSound));
		carSound.m_enable = false;
        carObj.transform.position = position;
        Quaternion carRotation = carObj.transform.rotation;
        carRotation.eulerAngles = rotation;
        carObj.transform.rotation = carRotation;
        // Renaming the root to the display name also means a later GameObject.Find for the model
        // name no longer returns this car.
        car.name          = setting.ais_name;
        car.transform.parent = m_LoadedCar.transform;
        
        //score state set
        var carcontrol  = carObj.GetComponent(typeof(CarControl)) as CarControl;
        var carLogic    = carObj.GetComponent(typeof(CarGameLogic)) as CarGameLogic;
        var carParts    = carObj.GetComponent(typeof(CarParts)) as CarParts;
        
        // Type 2 marks a rival; LoadCar uses 0 for the player, 1 for a network user and 3 for
        // "ai2".
        carLogic.m_Type   = 2;            
        for(int i=0;i<5;i++){
            // -1 means an empty slot from GetAIParts, so only real part IDs are applied.
            if(setting.ais_parts[i] != -1)
                carParts.SetParts(aiPartType[setting.ais_id], setting.ais_parts[i], true);
        }
		
		string[] color = setting.ais_color.Split(":"[0]);
		// Colour strings are "-1:r g b" for a custom RGB colour, applied through the car type's
		// custom colour part, or a bare number that is itself the colour part ID. For "421", the
		// car gets part 421 directly.
		if(color.Length > 1 && color[0].Equals("-1")){
			int customColorValue = aiCustomColorID[aiPartType[setting.ais_id]];
			carParts.m_CustomColor = color[1];
            carParts.SetParts(aiPartType[setting.ais_id], customColorValue, true);
		}
		else if(color.Length == 1){
            carParts.SetParts(aiPartType[setting.ais_id], int.Parse(color[0]), true);
		}
            
		carParts.SetAbility("AI"+aiModelName[setting.ais_id]);
        // Adds the band bonus to the car's own steering limit, so later bands steer harder: +3 in
        // band 1 and +9 in band 3.
        carcontrol.steerMax = carcontrol.steerMax + setting.ais_addHandling;
		carcontrol.m_AIPatternString = setting.ais_pattern;		
		
        // Loaded cars are switched off so they stay idle until the next scene turns them on.
        car.SetActiveRecursively(false);
    }

    //Load car resource and set that car to usercar or ai
    public virtual IEnumerator LoadCar(string userType, string userName, string carModel, Vector3 position, Vector3 rotation)
    {
        AsyncOperation async = Application.LoadLevelAdditiveAsync(carModel);
        while(!async.isDone)
            yield return null;
        
        //Find RootObject
        var car      = GameObject.Find(carModel);
        var carObj   = car.transform.FindChild("Car").gameObject;
		var carSound = (CarSound) carObj.GetComponent(typeof(CarSound));
		carSound.m_enable = false;
        carObj.transform.position = position;
        Quaternion carRotation = carObj.transform.rotation;
        carRotation.eulerAngles = rotation;
        carObj.transform.rotation = carRotation;
        car.name          = userName;
        car.transform.parent = m_LoadedCar.transform;
        
        //score state set
        var carcontrol  = carObj.GetComponent(typeof(CarControl)) as CarControl;
        var carLogic    = (CarGameLogic)carObj.GetComponent(typeof(CarGameLogic));
        CarParts carParts;
        
        // Only the player car reads the saved CarInfo. Its colour string is set before the colour
        // part is applied, and all six part slots use the same car ID.
        if(userType.Equals("user"))
        {            
            carLogic.m_Type    = 0;
            carLogic.m_isMyCar = true;
			if(!m_SharedData.getData("trialMode").Equals(1)){
				carParts           = (CarParts)carObj.GetComponent(typeof(CarParts)); 
				var carinfo        = (Hashtable)m_SharedData.getData("CarInfo");
				carParts.m_CustomColor = (string)carinfo["carColor"];
				carParts.SetParts((int)carinfo["carid"], (int)carinfo["p_bumperID"], true);
				carParts.SetParts((int)carinfo["carid"], (int)carinfo["p_wheelID"], true);
				carParts.SetParts((int)carinfo["carid"], (int)carinfo["p_mufflerID"], true);
				carParts.SetParts((int)carinfo["carid"], (int)carinfo["p_spoilerID"], true);
				carParts.SetParts((int)carinfo["carid"], (int)carinfo["p_colorID"], true);
				carParts.SetParts((int)carinfo["carid"], (int)carinfo["p_decalID"], true);  
            
				var next = (string)m_SharedData.getData("nextScene");
				// The ability is applied only for scenes other than "test".
				if(!next.Equals("test"))
				{
					carParts.SetAbility();
				}
			}
        }
        else if(userType.Equals("network user"))
        {   
            carLogic.m_Type  = 1;
        }
        else if(userType.Equals("ai"))
        {           
            carLogic.m_Type  = 2;            
            carParts  = (CarParts)carObj.GetComponent(typeof(CarParts));
            // For the "ai" type the car name doubles as the ability key passed to SetAbility.
            carParts.SetAbility(userName);
        }
        else if(userType.Equals("ai2"))
        {      
            // "ai2" cars ignore player input and get no parts or ability here.
            carcontrol.readUserInput = false; 
            carLogic.m_Type  = 3;
        }
        
        car.SetActiveRecursively(false);
    }

    // exchange patchcard to carindex being server ID.
    public virtual int GetCarTypeIdx(string type)
    {
        // The position in either list is returned, so a smart model and its speed counterpart give
        // the same index. A name in neither list also returns 0, which looks the same as the first
        // entry.
        for(int i = 0 ; i < m_SmartCarType.Length ; i ++)
        {
            if(string.Compare(m_SmartCarType[i],type) == 0)
            {
                return i;
            }    
            else if(string.Compare(m_SpeedCarType[i],type) == 0)
            {
                return i;
            }    
        }
        return 0;
    }
    /// <summary>
    /// Returns the position of the stage scene name in m_StagePrefabNames, or 0 when it is absent.
    /// Start uses it to index m_StageNames and m_BackgroundName.
    /// </summary>
    public virtual int GetStageName(string name)
    {
        for(int i = 0 ; i < m_StagePrefabNames.Length ; i ++)
        {
            if(string.Compare(m_StagePrefabNames[i],name)== 0)
            {
                return i;
            }    
        }
        return 0;
    }

    public virtual void Main()
    {
    }
}
