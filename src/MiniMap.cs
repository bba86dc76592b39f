/*
 * Draws a top-down radar that follows one target and marks other cars and answer points on it.
 * Start sizes the minimap camera's screen rectangle and orthographic size from the screen height,
 * and places four child corner objects around this object. Each Update maps the target's world x
 * and z onto this object's x and y and spins the map by the negative of the target's yaw. It then
 * places the markers, pinning an answer marker to the corner square's edge when the line from the
 * map center to that answer crosses the edge.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class MiniMap : MonoBehaviour {

	public Camera m_MinimapCamera;
	public GameObject m_MinimapUI;
	public GameObject m_TargetTexture;
	public GameObject m_Target;
	/// <summary>
	/// Index-matched with m_Others: the marker at position i shows the car at position i. Update
	/// reads this list at every index of m_Others, so it must be at least as long.
	/// </summary>
	public ArrayList m_OtherTextures;
	public ArrayList m_Others;
	/// <summary>
	/// Index-matched with m_Answers in the same way; AddCurrectAnswer grows both and ClearAnswer
	/// empties both.
	/// </summary>
	public ArrayList m_AnswerTextures;
	public ArrayList m_Answers;
	public bool m_ShowAnswer;
	public float m_Scale;
	/// <summary>
	/// World-to-map factor: with the default 2.5, a target 10 units along world x sits 25 units
	/// along map x.
	/// </summary>
	public float m_Map_Scale;
	public float m_DefaultOrthoSize;
	/// <summary>
	/// Corners of a square around this object, built in Start; as children they move and turn with
	/// this object, which Update moves every frame.
	/// </summary>
	public GameObject m_RaderCornerUpperLeft;
	public GameObject m_RaderCornerUpperRight;
	public GameObject m_RaderCornerLowerLeft;
	public GameObject m_RaderCornerLowerRight;
	public MiniMap ()
	{
		m_OtherTextures = new ArrayList();
		m_Others = new ArrayList();
		m_AnswerTextures = new ArrayList();
		m_Answers = new ArrayList();
		
		m_ShowAnswer = true;
		
		m_Scale = 1.0F;
		m_Map_Scale = 2.5F;
	}
	
	public virtual void Start ()
	{
		// multiplier is 1 at a screen height of about 889 pixels; 800 pixels gives 0.9 and 1000
		// gives 1.125.
		float multiplier = Screen.height/800.0F*0.9F;
		
		
		m_RaderCornerUpperLeft = new GameObject();
		m_RaderCornerUpperRight = new GameObject();
		m_RaderCornerLowerLeft = new GameObject();
		m_RaderCornerLowerRight = new GameObject();
		
		m_RaderCornerUpperLeft.name = "RaderCornerUpperLeft";
		m_RaderCornerUpperRight.name = "RaderCornerUpperRight";
		m_RaderCornerLowerLeft.name = "RaderCornerLowerLeft";
		m_RaderCornerLowerRight.name = "RaderCornerLowerRight";
		
		m_RaderCornerUpperLeft.transform.parent = this.transform;
		m_RaderCornerUpperRight.transform.parent = this.transform;
		m_RaderCornerLowerLeft.transform.parent = this.transform;
		m_RaderCornerLowerRight.transform.parent = this.transform;
		
		
		// Above 1 the camera rectangle stays 200 by 200 pixels and the UI parent is scaled by
		// 400/multiplier, about 355.6 for a 1000-pixel screen; otherwise the rectangle and UI
		// shrink by the multiplier.
		if( multiplier > 1.0F )
		{
			// Rect y counts from the bottom, so the view starts at half the screen height, 216
			// pixels in from the right edge.
			m_MinimapCamera.pixelRect = new Rect( Screen.width - 216, Screen.height/2, 200, 200 );
			m_MinimapUI.transform.parent.localScale = new Vector3( 400/multiplier, 400/multiplier, 1.0F );
			// pixelHeight is 200 here, giving a default size of 100, the same distance used for
			// the corners below.
			m_DefaultOrthoSize = m_MinimapCamera.pixelHeight*0.5F;
			
			m_MinimapCamera.orthographicSize = m_DefaultOrthoSize*m_Scale;
			
			float raderX = transform.position.x - 100;
			Vector3 raderPos = m_RaderCornerUpperLeft.transform.position;
			raderPos.x = raderX;
			m_RaderCornerUpperLeft.transform.position = raderPos;
			
			float raderY = transform.position.y + 100;
			raderPos = m_RaderCornerUpperLeft.transform.position;
			raderPos.y = raderY;
			m_RaderCornerUpperLeft.transform.position = raderPos;
			
			raderX = transform.position.x + 100;
			raderPos = m_RaderCornerUpperRight.transform.position;
			raderPos.x = raderX;
			m_RaderCornerUpperRight.transform.position = raderPos;
			
			raderY = transform.position.y + 100;
			raderPos = m_RaderCornerUpperRight.transform.position;
			raderPos.y = raderY;
			m_RaderCornerUpperRight.transform.position = raderPos;
			
			raderX = transform.position.x - 100;
			raderPos = m_RaderCornerLowerLeft.transform.position;
			raderPos.x = raderX;
			m_RaderCornerLowerLeft.transform.position = raderPos;
			
			raderY = transform.position.y - 100;
			raderPos = m_RaderCornerLowerLeft.transform.position;
			raderPos.y = raderY;
			m_RaderCornerLowerLeft.transform.position = raderPos;
			
			raderX = transform.position.x + 100;
			raderPos = m_RaderCornerLowerRight.transform.position;
			raderPos.x = raderX;
			m_RaderCornerLowerRight.transform.position = raderPos;
			
			raderY = transform.position.y - 100;
			raderPos = m_RaderCornerLowerRight.transform.position;
			raderPos.y = raderY;
			m_RaderCornerLowerRight.transform.position = raderPos;
		}
		else
		{
			// Example: an 800-pixel screen gives 0.9, a 180-pixel square 194.4 pixels from the
			// right edge, an orthographic size of 90 and corners 90 units out.
			m_MinimapCamera.pixelRect = new Rect( Screen.width - 216*multiplier, Screen.height/2, 200*multiplier, 200*multiplier );
			m_MinimapUI.transform.localScale = new Vector3( multiplier, multiplier, 1.0F );
			m_MinimapCamera.orthographicSize = m_DefaultOrthoSize*m_Scale;
			
			// Recomputed from the scaled rectangle, replacing the size set just above.
			m_DefaultOrthoSize = m_MinimapCamera.pixelHeight*0.5F;
			m_MinimapCamera.orthographicSize = m_DefaultOrthoSize*m_Scale;
			
			float raderX = transform.position.x - 100*multiplier;
			Vector3 raderPos = m_RaderCornerUpperLeft.transform.position;
			raderPos.x = raderX;
			m_RaderCornerUpperLeft.transform.position = raderPos;
			
			float raderY = transform.position.y + 100*multiplier;
			raderPos = m_RaderCornerUpperLeft.transform.position;
			raderPos.y = raderY;
			m_RaderCornerUpperLeft.transform.position = raderPos;
			
			raderX = transform.position.x + 100*multiplier;
			raderPos = m_RaderCornerUpperRight.transform.position;
			raderPos.x = raderX;
			m_RaderCornerUpperRight.transform.position = raderPos;
			
			raderY = transform.position.y + 100*multiplier;
			raderPos = m_RaderCornerUpperRight.transform.position;
			raderPos.y = raderY;
			m_RaderCornerUpperRight.transform.position = raderPos;
			
			raderX = transform.position.x - 100*multiplier;
			raderPos = m_RaderCornerLowerLeft.transform.position;
			raderPos.x = raderX;
			m_RaderCornerLowerLeft.transform.position = raderPos;
			
			raderY = transform.position.y - 100*multiplier;
			raderPos = m_RaderCornerLowerLeft.transform.position;
			raderPos.y = raderY;
			m_RaderCornerLowerLeft.transform.position = raderPos;
			
			raderX = transform.position.x + 100*multiplier;
			raderPos = m_RaderCornerLowerRight.transform.position;
			raderPos.x = raderX;
			m_RaderCornerLowerRight.transform.position = raderPos;
			
			raderY = transform.position.y - 100*multiplier;
			raderPos = m_RaderCornerLowerRight.transform.position;
			raderPos.y = raderY;
			m_RaderCornerLowerRight.transform.position = raderPos;
		}
		
		
	}
	
	public virtual void Update ()
	{
		// Unity's object-to-bool test also treats a destroyed target as absent, leaving the map
		// where it was.
		if( m_Target )
		{
			// Example: a target at world (10, 0, 4) with m_Map_Scale 2.5 and m_Scale 1 moves this
			// object to map (25, 10), keeping its own z.
			Vector3 pos = this.transform.position;
			pos.x = m_Target.transform.position.x*m_Map_Scale*m_Scale;
			pos.y = m_Target.transform.position.z*m_Map_Scale*m_Scale;
			transform.position = pos;
			
			pos.z = 0; //z축 무시
			m_MinimapUI.transform.position = pos;
			
			Quaternion rotation = this.transform.rotation;
			// Only the z angle changes; a target turned 30 degrees spins the map and its UI by -30
			// degrees.
			float offset = -m_Target.transform.rotation.eulerAngles.y;
			
			Vector3 euler = rotation.eulerAngles;
			euler.z = offset;
			rotation.eulerAngles = euler;
			transform.rotation = rotation;
			m_MinimapUI.transform.rotation = rotation;
			
			int i = 0;
			for( ; i < m_Others.Count; i++ )
			{
				float x = (m_Others[i] as GameObject).transform.position.x*m_Map_Scale*m_Scale;
				Vector3 textureOtherPos = (m_OtherTextures[i] as GameObject).transform.position;
				textureOtherPos.x = x;
				(m_OtherTextures[i] as GameObject).transform.position = textureOtherPos;
								
				float y = (m_Others[i] as GameObject).transform.position.z*m_Map_Scale*m_Scale;
				textureOtherPos = (m_OtherTextures[i] as GameObject).transform.position;
				textureOtherPos.y = y;
				(m_OtherTextures[i] as GameObject).transform.position = textureOtherPos;
				
			}
			
			
			// Negating the spin gives the target's yaw back; with y then set to 180, this is the
			// rotation every answer marker receives.
			float revertOffset = -rotation.eulerAngles.z;
			euler = rotation.eulerAngles;
			euler.z = revertOffset;
			rotation.eulerAngles = euler;
			
			for( i = 0; i < m_Answers.Count; i++ )
			{				
				// A null entry ends this Update call, so answers after it keep last frame's marker
				// positions.
				if( m_Answers[i] == null ) return;
				
				// The answer's unclipped map position, the far end of the test segment.
				Vector2 curAnswerPos = new Vector2((m_Answers[i] as GameObject).transform.position.x*m_Map_Scale*m_Scale, (m_Answers[i] as GameObject).transform.position.z*m_Map_Scale*m_Scale);
								
				float x = (m_Answers[i] as GameObject).transform.position.x*m_Map_Scale*m_Scale;
				Vector3 textureAnswersPos = (m_AnswerTextures[i] as GameObject).transform.position;
				textureAnswersPos.x = x;
				(m_AnswerTextures[i] as GameObject).transform.position = textureAnswersPos;
								
				float y = (m_Answers[i] as GameObject).transform.position.z*m_Map_Scale*m_Scale;
				textureAnswersPos = (m_AnswerTextures[i] as GameObject).transform.position;
				textureAnswersPos.y = y;
				(m_AnswerTextures[i] as GameObject).transform.position = textureAnswersPos;
				
				
				int degree = 180;
				Vector3 flipRotation = rotation.eulerAngles;
				flipRotation.y = degree;
				rotation.eulerAngles = flipRotation;
				(m_AnswerTextures[i] as GameObject).transform.rotation = rotation;
				
				Vector2 transPos = new Vector2(transform.position.x, transform.position.y );
				
				// Edges are tried as upper, right, lower, left. The first edge crossed moves the
				// marker onto the crossing point and skips the rest. If no edge is crossed, the
				// answer lies inside the square and keeps its mapped position.
				if( LineIntersection( new Vector2(m_RaderCornerUpperLeft.transform.position.x, m_RaderCornerUpperLeft.transform.position.y), 
									  new Vector2(m_RaderCornerUpperRight.transform.position.x, m_RaderCornerUpperRight.transform.position.y), 
									  transPos, curAnswerPos, m_AnswerTextures[i] as GameObject ) )
				{
					continue;
				}
				
				if( LineIntersection( new Vector2(m_RaderCornerUpperRight.transform.position.x, m_RaderCornerUpperRight.transform.position.y), 
									  new Vector2(m_RaderCornerLowerRight.transform.position.x, m_RaderCornerLowerRight.transform.position.y), 
									  transPos, curAnswerPos, m_AnswerTextures[i] as GameObject ) )
				{
					continue;
				}
				
				if( LineIntersection( new Vector2(m_RaderCornerLowerLeft.transform.position.x, m_RaderCornerLowerLeft.transform.position.y), 
									  new Vector2(m_RaderCornerLowerRight.transform.position.x, m_RaderCornerLowerRight.transform.position.y), 
									  transPos, curAnswerPos, m_AnswerTextures[i] as GameObject ) )
				{
					continue;
				}
				
				if( LineIntersection( new Vector2(m_RaderCornerUpperLeft.transform.position.x, m_RaderCornerUpperLeft.transform.position.y), 
									  new Vector2(m_RaderCornerLowerLeft.transform.position.x, m_RaderCornerLowerLeft.transform.position.y), 
									  transPos, curAnswerPos, m_AnswerTextures[i] as GameObject ) )
				{
					continue;
				}
				
				
			}
		}
	}
	
	/// <summary>
	/// Adds the car and a marker from the "Other" resource under the minimap UI together, keeping
	/// both lists index-matched.
	/// </summary>
	public virtual void AddOtherCar ( GameObject car )
	{
		m_Others.Add( car );
		
		GameObject texture;
		texture = Instantiate(Resources.Load("Other")) as GameObject;
		texture.transform.parent = m_MinimapUI.transform;
		
		m_OtherTextures.Add( texture );
		
	}
	
	public virtual void AddCurrectAnswer ( GameObject answer )
	{
		m_Answers.Add( answer );
		
		GameObject texture;
		texture = Instantiate(Resources.Load("CurAnswer")) as GameObject;
		texture.transform.parent = m_MinimapUI.transform;
		m_AnswerTextures.Add( texture );
		
	}
	
	public virtual void ShowAnswer ()
	{
	}
	
	public virtual void HideAnswer ()
	{
		
	}
	
	/// <summary>
	/// SetActiveRecursively also switches each marker's children, unlike the single-object active
	/// flag in SetActiveAnswer.
	/// </summary>
	public virtual void SetActiveAllAnswer ( bool active )
	{
		int i;
		for (i = 0; i < m_AnswerTextures.Count; i++)
		{
			(m_AnswerTextures[i] as GameObject).SetActiveRecursively(active);
		}
		
	}
	
	/// <summary>
	/// Matches by instance ID and toggles only the first matching answer's marker; an unlisted
	/// answer changes nothing.
	/// </summary>
	public virtual void SetActiveAnswer ( GameObject answer, bool active )
	{
		int i;
		for(i = 0; i < m_Answers.Count; i++)
		{
			SMDebug.Log( "m_Answers[i].GetInstanceID() : " + (m_Answers[i] as GameObject).GetInstanceID() );
			SMDebug.Log( "answer.GetInstanceID() : " + answer.GetInstanceID() );
			
			if( (m_Answers[i] as GameObject).GetInstanceID() == answer.GetInstanceID() )
			{
				
				SMDebug.Log( "i : " + i );
				(m_AnswerTextures[i] as GameObject).active = active;
				break;
			}
			
		}
		
	}
	
	/// <summary>
	/// Empties both lists together so indices stay matched; Destroy removes each marker after the
	/// current update loop, not at once.
	/// </summary>
	public virtual void ClearAnswer ()
	{
		m_Answers.Clear();
		
		int i = 0;
		for( ; i < m_AnswerTextures.Count; i++)
			Destroy(m_AnswerTextures[i] as Object);
		
		m_AnswerTextures.Clear();
	}
	
	/// <summary>
	/// Tests whether segment p1-p2 crosses segment p3-p4. On a hit, it moves intersection's world x
	/// and y to the crossing point and keeps its z. On a miss, it leaves intersection untouched.
	/// </summary>
	public static bool LineIntersection (Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, GameObject intersection)
	{
		float A1;
		float B1;
		float A2;
		float B2;
		float C1;
		float C2;
		float Left1;
		float Right1;
		float Top1;
		float Bottom1;
		float alphaNumerator;
		float betaNumerator;
		float denominator;
		
		// A1 and B1 run from p1 to p2, but A2 and B2 run from p4 to p3; the signs of later
		// formulas depend on this.
		A1 = p2.x - p1.x;
		A2 = p3.x - p4.x;
		
		if(A1 < 0)
		{
			Left1 = p2.x;
			Right1 = p1.x;
		}
		else
		{
			Left1 = p1.x;
			Right1 = p2.x;
		}
		
		// Positive A2 means p4.x is the second segment's left end; non-overlapping x ranges reject
		// early, while touching ranges pass.
		if(A2 > 0)
		{
			if(Right1 < p4.x || p3.x < Left1)
			{
				return false;
			}
		}
		else
		{
			if(Right1 < p3.x || p4.x < Left1)
			{
				return false;
			}
		}
		
		B1 = p2.y - p1.y;
		B2 = p3.y - p4.y;
		
		if(B1 < 0)
		{
			Bottom1 = p2.y;
			Top1 = p1.y;
		}
		else
		{
			Bottom1 = p1.y;
			Top1 = p2.y;
		}
		
		if(B2 > 0)
		{
			if(Top1 < p4.y || p3.y < Bottom1)
			{
				return false;
			}
		}
		else
		{
			if(Top1 < p3.y || p4.y < Bottom1)
			{
				return false;
			}
		}
		
		// alpha = alphaNumerator/denominator is the position along p1-p2 and beta the position
		// along p3-p4, each valid from 0 to 1. They are checked against the denominator's sign
		// without dividing. Example: p1 (0,0), p2 (2,0), p3 (1,-1), p4 (1,1) give alphaNumerator
		// 2, betaNumerator 2 and denominator 4, so both are 0.5.
		C1 = p1.x - p3.x;
		C2 = p1.y - p3.y;
		
		alphaNumerator = B2*C1 - A2*C2;
		denominator = B1*A2 - A1*B2;
		
		if(denominator > 0 )
		{
			if(alphaNumerator < 0 || alphaNumerator > denominator)
			{
				return false;
			}
		}
		else
		{
			if(alphaNumerator > 0 || alphaNumerator < denominator)
			{
				return false;
			}
		}
		
		betaNumerator = A1*C2 - B1*C1;
		
		if(denominator > 0 )
		{
			if(betaNumerator < 0 || betaNumerator > denominator)
			{
				return false;
			}
		}
		else
		{
			if(betaNumerator > 0 || betaNumerator < denominator)
			{
				return false;
			}
		}
		
		// A zero denominator means parallel or collinear segments; only zero numerators reach
		// here, and they are rejected too.
		if(denominator == 0)
			return false;
		
		Vector3 offset;
		
		// A2 is reused as scratch: the point is p1 plus alpha times p1-to-p2, giving (1, 0) in the
		// example.
		A2 = alphaNumerator * A1;
		offset = intersection.transform.position;
		offset.x = p1.x + A2/denominator;
		intersection.transform.position = offset;
		A2 = alphaNumerator * B1;
		offset = intersection.transform.position;
		offset.y = p1.y + A2/denominator;
		intersection.transform.position = offset;
		
		return true;
	}

}
