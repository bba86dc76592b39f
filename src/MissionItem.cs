/*
 * Fills one mission list entry from a title, number, image name, social flag and clear state.
 * Clicks go to the MissionMode on m_Target with the stored mission number.
 */
using UnityEngine;

[System.Serializable]
public class MissionItem : MonoBehaviour {

	public GameObject m_Target;
	
	public UISprite m_MissionImage;
	public UISprite m_EpisodeBar;
	public UISprite m_Episode10;
	public UISprite m_Episode1;
	public UISprite m_MissionState;
	
	public UILabel m_MissionTitle;
	public UILabel m_MissionTitleShadow;
	
	public GameObject m_SocialMark;
	
	public bool isSocial;
	
	public int m_MissionNo;

	public MissionItem ()
	{
	}
	
	public virtual void SetItem ( string mTitle, int mNo, string mImage, bool mSocial, string mState, bool active )
	{		
		m_MissionNo = mNo;
		m_MissionTitle.text = mTitle;
		m_MissionTitleShadow.text = mTitle;
		
		int episodeNo;
		// Integer division runs before CeilToInt, so four missions share each bar: 1 to 4 use
		// bar_episode1, 5 to 8 use bar_episode2.
		if(active)
		{
			// 에피소드 바 등록
			episodeNo = Mathf.CeilToInt((mNo-1)/4+1);
			m_EpisodeBar.spriteName = "bar_episode"+episodeNo;
		}
		
		// 에피소드 번호
		episodeNo = Mathf.FloorToInt(mNo/10);
		// Two digit sprites: mission 23 shows bar_epi_n2 and bar_epi_n3.
		string tensSprite = "bar_epi_n"+episodeNo;
		string onesSprite = "bar_epi_n"+(mNo%10);
		m_Episode10.spriteName = tensSprite;
		m_Episode1.spriteName = onesSprite;
		
		
		isSocial = mSocial;
		m_SocialMark.SetActiveRecursively(isSocial);
		
		// 스프라이트 이미지
		m_MissionImage.spriteName = "list_"+mImage + ((!active) ? "_off" : "_on");
		
		// 클리어한 상태에 따른 이미지
		if(mState.Length > 0)
		{
			// Reached only for a non-empty state; an inactive item shows icon_lock instead of the
			// state icon.
			m_MissionState.spriteName = (!active) ? "icon_lock" : "icon_"+mState;
			m_MissionState.MakePixelPerfect();
		}
	}
	
	public virtual void OnEnable ()
	{
		// Reapplies the flag stored by SetItem each time the item is enabled.
		m_SocialMark.SetActiveRecursively(isSocial);
	}
	
	public virtual void OnClick ()
	{
		(m_Target.GetComponent(typeof(MissionMode)) as MissionMode).OnItemClick(m_MissionNo);
		
	}

}
