/*
 * Switches the main camera to mirrorType when the right car enters this trigger. MirrorCamMode,
 * handed to SMUtil.MakeTimer with 3 seconds, sets the mirror mode back to 0. Leaving the trigger
 * clears RotaterAniStarted on the car's CarControl.
 */
using UnityEngine;

[System.Serializable]
public class MirrorZone : MonoBehaviour {

	public int mirrorType;

	public MirrorZone ()
	{
		mirrorType = 1;
	}
	
	public virtual void OnTriggerEnter ( Collider other  )
	{
		if(other.tag == "Player")
		{
			
			// The car's components are looked up two levels above the tagged collider, so that
			// collider must sit on a grandchild of the car root.
			Transform parent = other.transform.parent.transform.parent;
			Camera mainCamera = Camera.mainCamera;
			CameraControl cameraControl = mainCamera.gameObject.GetComponent(typeof(CameraControl)) as CameraControl;
			CarGameLogic carGameLogic = parent.gameObject.GetComponent(typeof(CarGameLogic)) as CarGameLogic;
			
	
			if( mainCamera != null && cameraControl != null && carGameLogic != null )
			{
				// Only a car whose CarGameLogic has m_Type 0 changes the camera.
				if( carGameLogic.m_Type == 0 )
				{
					cameraControl.SetMirrorMode(mirrorType);
					
					SMUtil.MakeTimer( this.gameObject, 3.0F, "MirrorCamMode", null);
				}
			}
		}
		
	}
	
	public virtual void MirrorCamMode ()
	{
		Camera mainCamera = Camera.mainCamera;
		CameraControl cameraControl = mainCamera.gameObject.GetComponent(typeof(CameraControl)) as CameraControl;
		if( mainCamera != null && cameraControl != null )
			cameraControl.SetMirrorMode(0);
	}
	
	
	public virtual void OnTriggerExit ( Collider other  )
	{
		if(other.tag == "Player")
		{
			// CarControl is also read from the collider's grandparent.
			Transform parent = other.transform.parent.transform.parent;
			CarControl carControl = parent.gameObject.GetComponent(typeof(CarControl)) as CarControl;
			
			carControl.RotaterAniStarted = false;
			
		}
	}
	
}
