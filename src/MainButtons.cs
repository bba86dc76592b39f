/*
 * Keeps five menu buttons in a vertical carousel over five anchor objects: m_Buttons[i] rests at
 * m_ButtonPos[i], and index 2 is the selected slot. Move slides the buttons part way toward
 * neighbouring anchors during a drag. Once the center button reaches the next anchor up or down,
 * Move rotates the array by one and snaps every button back to its anchor. MoveEnd snaps them back
 * as well. Both arrays need at least five entries.
 */
using UnityEngine;

[System.Serializable]
public class MainButtons : MonoBehaviour {
	public GameObject[] m_Buttons;
	public GameObject[] m_ButtonPos;
	
	public virtual void RotateIndex(bool rotUp){
		// Rotating up turns [A,B,C,D,E] into [B,C,D,E,A]: C, leaving center, gets ButtonOff and D
		// gets ButtonOn. Rotating down gives [E,A,B,C,D], turning B on and C off. Messages go to
		// each button's first child.
		GameObject temp = null;
		if(rotUp) {
			temp = m_Buttons[0];
			for(int i=1; i<5; i++){
				m_Buttons[i-1] = m_Buttons[i];
			}
			m_Buttons[4] = temp;
			m_Buttons[1].transform.GetChild(0).SendMessage("ButtonOff");
			m_Buttons[2].transform.GetChild(0).SendMessage("ButtonOn");
		} else {
			temp = m_Buttons[4];
			for(int i=3; i>-1; i--){
				m_Buttons[i+1] = m_Buttons[i];
			}
			m_Buttons[0] = temp;
			m_Buttons[2].transform.GetChild(0).SendMessage("ButtonOn");
			m_Buttons[3].transform.GetChild(0).SendMessage("ButtonOff");
		}
		ShowAllButtons();
	}
	public virtual void Move(float moveVal){
		// If the moved center button would reach anchor 1 (up) or anchor 3 (down), the step
		// becomes a rotation instead of an interpolation.
		float comparisonVal = m_Buttons[2].transform.position.y + moveVal;
		Transform up = m_ButtonPos[1].transform;
		Transform down = m_ButtonPos[3].transform;
		bool movingUp = false;
		
		if(moveVal>0)
			if(comparisonVal >= up.position.y) {
				RotateIndex(true);
				return;
			} else movingUp = true;
		else
			if(comparisonVal <= down.position.y) {
				RotateIndex(false);
				return;
			} else movingUp = false;
		
		// 58 units count as one slot, so the fraction is the center button's distance from the
		// center anchor. Example: anchor y 0 and comparisonVal 29 give 0.5, halfway to each
		// neighbour.
		float lerpVal = Mathf.Abs(m_ButtonPos[2].transform.position.y-comparisonVal)/58.0f;
		
		
		for(int i=0; i<5; i++){
			// The outer buttons are shown or hidden by drag direction and by which side of the
			// center anchor the center button is on. Visible ones are interpolated between their
			// edge anchor and its neighbour.
			if(i == 0) {
				if(comparisonVal>=m_ButtonPos[2].transform.position.y) {
					if(movingUp) m_Buttons[i].SetActiveRecursively(false);
					else{
						m_Buttons[i].transform.position = Vector3.Lerp(m_ButtonPos[0].transform.position, m_ButtonPos[1].transform.position, lerpVal);
						m_Buttons[i].transform.localScale = Vector3.Lerp(m_ButtonPos[0].transform.localScale, m_ButtonPos[1].transform.localScale, lerpVal);
					}
				}
				else
					if(movingUp) {
						m_Buttons[i].transform.position = Vector3.Lerp(m_ButtonPos[1].transform.position, m_ButtonPos[0].transform.position, lerpVal);
						m_Buttons[i].transform.localScale = Vector3.Lerp(m_ButtonPos[1].transform.localScale, m_ButtonPos[0].transform.localScale, lerpVal);
					}
					else {
						m_Buttons[i].SetActiveRecursively(true);
						m_Buttons[i].transform.position = Vector3.Lerp(m_ButtonPos[0].transform.position, m_ButtonPos[1].transform.position, lerpVal);
						m_Buttons[i].transform.localScale = Vector3.Lerp(m_ButtonPos[0].transform.localScale, m_ButtonPos[1].transform.transform.localScale, lerpVal);
					}
			} else {
				if(i == 4) {
					if(comparisonVal>=m_ButtonPos[2].transform.position.y)
						if(movingUp) {
							m_Buttons[i].transform.position = Vector3.Lerp(m_ButtonPos[4].transform.position, m_ButtonPos[3].transform.position, lerpVal);
							m_Buttons[i].transform.localScale = Vector3.Lerp(m_ButtonPos[4].transform.localScale, m_ButtonPos[3].transform.localScale, lerpVal);
						} else {
							m_Buttons[i].SetActiveRecursively(true);
							m_Buttons[i].transform.position = Vector3.Lerp(m_ButtonPos[4].transform.position, m_ButtonPos[3].transform.position, lerpVal);
							m_Buttons[i].transform.localScale = Vector3.Lerp(m_ButtonPos[4].transform.localScale, m_ButtonPos[3].transform.localScale, lerpVal);
						}
					else
						if(movingUp) {
							m_Buttons[i].SetActiveRecursively(true);
							m_Buttons[i].transform.position = Vector3.Lerp(m_ButtonPos[4].transform.position, m_ButtonPos[3].transform.position, lerpVal);
							m_Buttons[i].transform.localScale = Vector3.Lerp(m_ButtonPos[4].transform.localScale, m_ButtonPos[3].transform.localScale, lerpVal);
						} else m_Buttons[i].SetActiveRecursively(false);
				}
				else {
					// Middle buttons 1 to 3 move toward anchor i-1 when going up and i+1 when
					// going down.
					if(movingUp) {
						m_Buttons[i].transform.position = Vector3.Lerp(m_ButtonPos[i].transform.position, m_ButtonPos[i-1].transform.position, lerpVal);
						m_Buttons[i].transform.localScale = Vector3.Lerp(m_ButtonPos[i].transform.localScale, m_ButtonPos[i-1].transform.localScale, lerpVal);
					} else {
						m_Buttons[i].transform.position = Vector3.Lerp(m_ButtonPos[i].transform.position, m_ButtonPos[i+1].transform.position, lerpVal);
						m_Buttons[i].transform.localScale = Vector3.Lerp(m_ButtonPos[i].transform.localScale, m_ButtonPos[i+1].transform.localScale, lerpVal);
					}
				}
			}
		}
	}
	
	public virtual void MoveEnd(){
		ShowAllButtons();
	}
	
	public virtual void ShowAllButtons(){
		for(int i=0; i<5; i++) {
			m_Buttons[i].SetActiveRecursively(true);
			m_Buttons[i].transform.position = m_ButtonPos[i].transform.position;
			m_Buttons[i].transform.localScale = m_ButtonPos[i].transform.localScale;
		}
	}
	
	public virtual GameObject GetMainSelectedBtn () {
		// Returns the same child that RotateIndex sends ButtonOn to.
		return m_Buttons[2].transform.GetChild(0).gameObject;
	}
	
	public virtual void Main(){}	
}
