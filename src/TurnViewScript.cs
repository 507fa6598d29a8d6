/*
 * Moves this transform between preset yaw angles, pitch angles and z scales, animating each change
 * over animMsec seconds with a looping turn or zoom sound. Each animation's progress is a
 * countdown from 1 to 0 that Update decrements, interpolating with t = 1 − countdown. The plane
 * and arm animations both write transform.rotation, and the arm one runs later in Update, so it
 * wins when both are active in the same frame. A finish mode spins the transform continuously.
 */
using UnityEngine;


public class TurnViewScript : MonoBehaviour
{
	public AudioSource seTurn;
	public AudioSource seZoom;
	public int planeAngleIndex;
	public int armAngleIndex;
	public int armScaleIndex;

	/// <summary>
	/// Eight yaw steps 45° apart.
	/// </summary>
	static readonly float[] planeAngles = { 0.0f, 45.0f, 90.0f, 135.0f, 180.0f, 225.0f, 270.0f, 315.0f };
	static readonly float[] armAngles = { 2.0f, 15.0f, 30.0f, 45.0f, 60.0f, 75.0f, 90.0f };
	static readonly float[] armScales = { 0.75f, 1.0f, 1.2f };

	Quaternion startPlaneRotation;
	Quaternion endPlaneRotation;
	Quaternion startArmRotation;
	Quaternion endArmRotation;
	Vector3 startArmScale;
	Vector3 endArmScale;
	float planeT;
	float armT;
	float scaleT;
	/// <summary>
	/// Duration in seconds. With 0.2, a 60 fps frame (about 0.0167 s) removes about 0.083 from a
	/// countdown, so a change finishes in about 12 frames.
	/// </summary>
	float animMsec;

	bool isFinishPlane;

	public SandingMainMesh smm;


	void Awake()
	{
		planeAngleIndex = 0;
		// Starts at 45° pitch (index 3) and a z scale of 1.0 (index 1).
		armAngleIndex = 3;
		armScaleIndex = 1;

		planeT = 0.0f;
		armT = 0.0f;
		animMsec = 0.2f;

		isFinishPlane = false;
	}

	void Start()
	{

	}

	void Update()
	{
		if (planeT > 0.0f)
		{
			planeT -= Time.deltaTime / animMsec;
			if (planeT < 0.0f)
			{
				planeT = 0.0f;
				// Clearing loop lets the sound end after its current clip instead of repeating.
				seTurn.loop = false;
			}

			transform.rotation = Quaternion.Slerp(startPlaneRotation, endPlaneRotation, 1.0f - planeT);
		}

		if (armT > 0.0f)
		{
			armT -= Time.deltaTime / animMsec;
			if (armT < 0.0f)
			{
				armT = 0.0f;
				seTurn.loop = false;
			}

			transform.rotation = Quaternion.Slerp(startArmRotation, endArmRotation, 1.0f - armT);
		}

		if (scaleT > 0.0f)
		{
			scaleT -= Time.deltaTime / animMsec;
			if (scaleT < 0.0f)
			{
				scaleT = 0.0f;
				seZoom.loop = false;
			}

			transform.localScale = Vector3.Slerp(startArmScale, endArmScale, 1.0f - scaleT);
		}


        // Finish Animation
		if (isFinishPlane)
        {
			// Turns 0.1 degrees about the y axis every frame.
			transform.Rotate(0.0f, 0.1f, 0.0f);
		}
	}


	/// <summary>
	/// Only one wrap is applied, so indexes -8 through 15 resolve; for example -1 becomes 7 and 8
	/// becomes 0.
	/// </summary>
	public void OnChangePlaneAngle(int index, bool anim)	// absolute
	{
		if (index != planeAngleIndex)
		{
			if (index < 0) index += planeAngles.Length;
			if (index >= planeAngles.Length) index -= planeAngles.Length;

			startPlaneRotation = transform.rotation;
			endPlaneRotation = startPlaneRotation;
			// Only yaw changes; the current pitch and roll carry into the target.
			Vector3 euler = endPlaneRotation.eulerAngles;
			euler.y = planeAngles[index];
			endPlaneRotation.eulerAngles = euler;

			if (anim)
			{
				planeT = 1.0f;
				seTurn.loop = true;
				if (!seTurn.isPlaying && smm.muteSE == false) seTurn.Play();
				planeAngleIndex = index;
			}
			else
			{
				planeT = 0.0f;
				transform.rotation = endPlaneRotation;
				planeAngleIndex = index;
			}
		}
	}


	/// <summary>
	/// Indexes that are unchanged or outside armAngles are ignored; the target keeps the current
	/// yaw and sets only the pitch.
	/// </summary>
	public void OnChangeArmAngle(int index, bool anim)	// absolute
    {
		if (index != armAngleIndex && index >= 0 && index < armAngles.Length)
        {
			startArmRotation = transform.rotation;
			endArmRotation = startArmRotation;
			Vector3 euler = endArmRotation.eulerAngles;
			euler.x = armAngles[index];
			endArmRotation.eulerAngles = euler;

			armAngleIndex = index;

			// This value is overwritten just below, by 1 when animating or 0 when snapping.
			armT = 1.0f;

			if (anim)
			{
				armT = 1.0f;
				seTurn.loop = true;
				if (!seTurn.isPlaying && smm.muteSE == false) seTurn.Play();
			}
			else
			{
				armT = 0.0f;
				transform.rotation = endArmRotation;
			}
		}
    }


	/// <summary>
	/// Only the z scale changes, and the change is always animated.
	/// </summary>
	public void OnChangeArmScale(int index)     // absolute
	{
		if (index != armScaleIndex && index >= 0 && index < armScales.Length)
		{
			startArmScale = transform.localScale;
			endArmScale = startArmScale;
			endArmScale.z = armScales[index];

			armScaleIndex = index;

			scaleT = 1.0f;
			seZoom.loop = true;
			if (!seZoom.isPlaying && smm.muteSE == false) seZoom.Play();
		}
	}


	/// <summary>
	/// Sets the world height at once, with no animation.
	/// </summary>
	public void OnChengeArmHeight(float h)      // absolute
    {
		Vector3 pos = transform.position;
		pos.y = h;
		transform.position = pos;
	}


	/// <summary>
	/// True starts the spin. False stops it and snaps the local yaw to planeAngles[1] (45°).
	/// </summary>
	public void OnFinishPlane(bool val)
    {
		if (val)
        {
			isFinishPlane = true;
		}
        else
        {
			isFinishPlane = false;
			planeAngleIndex = 1;
			var angle = transform.localEulerAngles;
			angle.y = planeAngles[planeAngleIndex];
			transform.localEulerAngles = angle;
		}
	}


	/// <summary>
	/// Animates the pitch back to 45° and the z scale to 0.75 without a sound; unlike the setters,
	/// it runs even when the indexes are already at those values.
	/// </summary>
	public void OnFinishArm()
    {
		startArmRotation = transform.rotation;
		endArmRotation = startArmRotation;
		Vector3 euler = endArmRotation.eulerAngles;
		euler.x = armAngles[3];
		endArmRotation.eulerAngles = euler;
		armAngleIndex = 3;
		armT = 1.0f;

		startArmScale = transform.localScale;
		endArmScale = startArmScale;
		armScaleIndex = 0;
		endArmScale.z = armScales[armScaleIndex];
		scaleT = 1.0f;
	}
}
