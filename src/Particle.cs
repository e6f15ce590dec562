/*
 * Drives one background particle of type 0 to 5. InitWith places it at z -1 and picks a random
 * sprite or animation frame and a random velocity from the static tables for that type. Update
 * moves active particles by velocity times frame time. A particle more than one view width behind
 * the hero is thrown ahead and put back at its starting height, so a small set can cover an
 * endless run. Turning a particle off through SetActive fires OnInactivated unless callCB is
 * false.
 */
using System;
using UnityEngine;

public class Particle : MonoBehaviour {
	public delegate void InactiveCB();

	public int type;
	private tk2dSprite sprite;
	private tk2dSpriteAnimator anim;
	public InactiveCB OnInactivated;
	private bool isActive;
	private bool isMoving;
	private float velX, velY;
	private float updateTime;
	private float initY;


	/// <summary>
	/// The integer Random.Range calls below exclude the upper bound, so Range(0, fogVelXs.Length)
	/// picks index 0, 1 or 2.
	/// </summary>
	private static float[] fogVelXs = {-1.0f, -0.7f, -0.5f};	
	private static float[] skySmokeVelXs = {-1.5f, -1.0f, -0.7f};	
	private static float[] velYs = {-0.2f, -0.1f, 0.1f, 0.2f};	
	private static float[] leafVelYs = {-0.8f, -0.9f};	

	// Use this for initialization
	void Start () {
	
	}

	public void InitWith(float x, float y, int type) {
		this.type = type;
		initY = y;
		gameObject.transform.position = new Vector3(x, y, -1);

		sprite = gameObject.GetComponent<tk2dSprite>();
		anim = gameObject.GetComponent<tk2dSpriteAnimator>();
		// Stops any clip left over from earlier use of this object. The null check allows sprites
		// that have no animator.
		if (anim) { anim.Stop(); }

		if (type == 0) { // Fog
			sprite.SetSprite(string.Format("bg_0_fog_{0}", UnityEngine.Random.Range(0, 3)));
			velX = fogVelXs[UnityEngine.Random.Range(0, fogVelXs.Length)];
			velY = 0;
			isMoving = true;
		} else if (type == 1) { // Smoke
			// Smoke plays its clip from a random frame 0 to 4 and sets isMoving false, so its
			// velocities are never applied.
			anim.PlayFromFrame("smokeClip", UnityEngine.Random.Range(0, 5));
			isMoving = false;
		} else if (type == 2) { // Leaf
			anim.PlayFromFrame("leafClip", UnityEngine.Random.Range(0, 5));
			velX = skySmokeVelXs[UnityEngine.Random.Range(0, skySmokeVelXs.Length)];
			velY = leafVelYs[UnityEngine.Random.Range(0, leafVelYs.Length)];
			isMoving = true;
		} else if (type == 3) { // Sparkle
			sprite.SetSprite(string.Format("bg_1_glow_0{0}", UnityEngine.Random.Range(0, 2)));
			velX = skySmokeVelXs[UnityEngine.Random.Range(0, skySmokeVelXs.Length)];
			velY = velYs[UnityEngine.Random.Range(0, velYs.Length)];
			isMoving = true;
		} else if (type == 4) { // Flare
			sprite.SetSprite(string.Format("bg_3_flare_{0}", UnityEngine.Random.Range(0, 3)));
			velX = skySmokeVelXs[UnityEngine.Random.Range(0, skySmokeVelXs.Length)];
			velY = velYs[UnityEngine.Random.Range(0, velYs.Length)];
			isMoving = true;
		} else if (type == 5) { // SkySmoke
			sprite.SetSprite(string.Format("bg_2_skysmoke_{0}", UnityEngine.Random.Range(0, 3)));
			velX = skySmokeVelXs[UnityEngine.Random.Range(0, skySmokeVelXs.Length)];
			velY = velYs[UnityEngine.Random.Range(0, velYs.Length)];
			isMoving = true;
		} 

		SetActive(true);
	}

	/// <summary>
	/// Passing callCB false hides the particle without notifying the OnInactivated listener.
	/// </summary>
	public void SetActive(bool isActive, bool callCB = true)
	{
		this.isActive = isActive;
		gameObject.SetActive(isActive);
		if (callCB && !isActive && OnInactivated != null)
		{
			OnInactivated();
		}
	}

	// Update is called once per frame
	void Update () {
		if (!isActive) { return; }
		
		// The jump ahead is a random float between 2 and 2.5 view widths, and y is reset to initY
		// so vertical drift does not add up across cycles.
		if (transform.position.x < Hero.Instance.GetX() - GameController.VIEW_WIDTH) {
			transform.position = new Vector3(transform.position.x 
			                                 + UnityEngine.Random.Range(GameController.VIEW_WIDTH * 2, GameController.VIEW_WIDTH * 2.5f), 
			                                 initY, transform.position.z); 
		} else {
			if (isMoving) {
				transform.position = new Vector3(transform.position.x + velX * Time.deltaTime, 
				                                 transform.position.y + velY * Time.deltaTime, transform.position.z);
			}
		}
			
	}
}
