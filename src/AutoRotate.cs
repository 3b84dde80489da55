/*
 * Spins its GameObject every frame while isRotate is true, in local or world Euler angles; Reload
 * zeroes the local rotation.
 */
using UnityEngine;

public class AutoRotate : MonoBehaviour
{
	private void Update()
	{
		if (this.isRotate)
		{
			if (this.isLocal)
			{
				// Scaling by Time.deltaTime makes velocity degrees per second, whatever the frame
				// rate.
				base.transform.localEulerAngles += this.velocity * Time.deltaTime;
			}
			else
			{
				base.transform.eulerAngles += this.velocity * Time.deltaTime;
			}
		}
	}

	public void StartRotate()
	{
		this.isRotate = true;
	}

	public void StopRotate()
	{
		this.isRotate = false;
	}

	public void Reload()
	{
		base.gameObject.transform.localEulerAngles = Vector3.zero;
	}

	public Vector3 velocity;

	public bool isRotate = true;

	public bool isLocal = true;
}
