/*
 * Moves a visible wheel mesh to follow its WheelCollider each physics step: it sets the mesh's
 * height from a ground raycast and its rotation from the collider's rpm and steer angle.
 */
using UnityEngine;

[System.Serializable]
public class WheelAlignmentScript : MonoBehaviour
{
	public WheelCollider CorrespondingCollider;
	
	public float RotationValue;
	
	private RaycastHit hit;
	private Vector3 ColliderCenterPoint;
	
	private bool ImplementVisibleSuspension;
	private bool ImplementVisibleWheelRotationAndSteering;
	
	public void Awake()
	{
		ImplementVisibleSuspension = true;
		ImplementVisibleWheelRotationAndSteering = true;
	}
	
	public void FixedUpdate()
	{
		if(ImplementVisibleSuspension)
		{
			ColliderCenterPoint = CorrespondingCollider.transform.TransformPoint(CorrespondingCollider.center);
			// The ray reaches the suspension travel plus the wheel radius. With no hit, the wheel
			// hangs at full suspension extension.
			if(Physics.Raycast(ColliderCenterPoint, -CorrespondingCollider.transform.up, out hit, CorrespondingCollider.suspensionDistance + CorrespondingCollider.radius))
				transform.position = hit.point + CorrespondingCollider.transform.up * (CorrespondingCollider.radius);
			else
				transform.position = ColliderCenterPoint - CorrespondingCollider.transform.up * CorrespondingCollider.suspensionDistance;
		}
		
		if(ImplementVisibleWheelRotationAndSteering)
		{
			// RPM × 360° ÷ 60 s = RPM × 6 degrees per second; multiplied by deltaTime this gives
			// the spin added in this step.
			RotationValue += CorrespondingCollider.rpm * 6 * Time.deltaTime;
			transform.rotation = CorrespondingCollider.transform.rotation * Quaternion.Euler(RotationValue, CorrespondingCollider.steerAngle, 0);
		}
	}
}
