// NGUI stand-in: a small working replacement of the NGUI 2 widgets and helpers that the game calls.
// Nothing is drawn; the widgets keep their state and send their messages as NGUI does.
using UnityEngine;

public class UIAtlas : MonoBehaviour { }

public class UIWidget : MonoBehaviour
{
	public int depth;
	public virtual void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName = "";
}

public class UIPanel : MonoBehaviour
{
	public Vector4 clipRange;
}

public class UIDraggableCamera : MonoBehaviour { }

public class UIDragCamera : MonoBehaviour
{
	public UIDraggableCamera draggableCamera;
}

// Sends functionName (with the button's object) to target when clicked.
public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;
	public virtual void OnClick()
	{
		if (target != null && !string.IsNullOrEmpty(functionName))
			target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

// A check box; with a radioButtonRoot, checking one box clears the others below that root.
public class UICheckbox : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnActivate";
	public Transform radioButtonRoot;
	public bool startsChecked;
	bool m_Checked;
	bool m_Set;

	public bool isChecked
	{
		get { return m_Set ? m_Checked : startsChecked; }
		set
		{
			if (radioButtonRoot != null && !value && isChecked) return;
			Set(value);
		}
	}

	void Set(bool state)
	{
		if (m_Set && m_Checked == state) return;
		m_Set = true;
		m_Checked = state;
		if (state && radioButtonRoot != null)
			foreach (UICheckbox other in Boxes(radioButtonRoot))
				if (other != this && other.radioButtonRoot == radioButtonRoot && other.isChecked) other.Set(false);
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, state, SendMessageOptions.DontRequireReceiver);
	}

	static System.Collections.Generic.List<UICheckbox> Boxes(Transform root)
	{
		var list = new System.Collections.Generic.List<UICheckbox>();
		foreach (Transform child in root)
		{
			UICheckbox box = child.GetComponent(typeof(UICheckbox)) as UICheckbox;
			if (box != null) list.Add(box);
			list.AddRange(Boxes(child));
		}
		return list;
	}

	public virtual void OnClick() { isChecked = !isChecked; }
}

// Sends functionName (with the value) to eventReceiver when the value changes.
public class UISlider : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	float m_Value = 1f;

	public float sliderValue
	{
		get { return m_Value; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == m_Value) return;
			m_Value = v;
			if (eventReceiver != null) eventReceiver.SendMessage(functionName, v, SendMessageOptions.DontRequireReceiver);
		}
	}
}

// Lays the active children out in rows of maxPerLine (0: one row), cellWidth by cellHeight apart.
public class UIGrid : MonoBehaviour
{
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	public virtual void Reposition()
	{
		int x = 0, y = 0;
		foreach (Transform t in transform)
		{
			if (!t.gameObject.active) continue;
			t.localPosition = new Vector3(cellWidth * x, -cellHeight * y, t.localPosition.z);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
	}
}

// Moves its panel towards target; the clip range moves the other way so the view stays put.
public class SpringPanel : MonoBehaviour
{
	public Vector3 target;
	public float strength = 10f;

	public virtual void Update()
	{
		Vector3 before = transform.localPosition;
		Vector3 after = Vector3.Lerp(before, target, strength * Time.deltaTime);
		if ((after - target).magnitude < 0.01f) { after = target; enabled = false; }
		transform.localPosition = after;
		UIPanel panel = GetComponent(typeof(UIPanel)) as UIPanel;
		if (panel != null)
		{
			Vector4 clip = panel.clipRange;
			clip.x -= after.x - before.x;
			clip.y -= after.y - before.y;
			panel.clipRange = clip;
		}
	}
}

public static class NGUITools
{
	public static float soundVolume = 1f;

	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		go.layer = parent.layer;
		return go;
	}

	public static void Destroy(Object obj)
	{
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.Destroy(obj);
	}
}
