/*
 * Turns keyboard, gamepad or on-screen input into flags that FixedUpdate applies to the ship's
 * Rigidbody2D. Update reads input only while GameManager allows player control, the ship is alive
 * and the game is not paused. FixedUpdate uses move and jump and then clears them. shoot, breaks
 * and pick stay set while their input is held, and the weapon scripts read them.
 */
using UnityEngine;

public class DefenderControls : MonoBehaviour {

	public string moveAxis = "Horizontal";
	public float maxSpeed = 7f;
	public float moveForce = 200f;
	public float jumpForce = 2000f;
	/// <summary>
	/// This is the time in seconds between jumps, counted down only while grounded.
	/// </summary>
	public float jumpDelay = 1f;

	[HideInInspector] public bool move;
	[HideInInspector] public bool shoot;
	[HideInInspector] public bool jump;
	[HideInInspector] public bool breaks;
	[HideInInspector] public bool pick;

	private Rigidbody2D rig;
	private Animator anim;

	private float jumpTime;
	private float baseDrag;
	private Defender defender;

	void Awake()
	{
		rig = GetComponent<Rigidbody2D>();
		anim = GetComponent<Animator>();
		defender = GetComponent<Defender>();
		baseDrag = rig.drag; 
	}

	void Update ()
	{
		if (GameManager.instance.playerControlLevel == 0 && 
			defender.dead == false && 
		    Time.timeScale != 0)
		{
			if (Application.isMobilePlatform)
			{
				//Mobile platform - Android or IOS - Controls Defender with virtual joybuttons
				if (VirtualJoyaxis.inputDirection.x < 0)
				{
					// Both branches set move, so movement is requested every frame; direction and
					// strength come from the axes in FixedUpdate.
					move = true;
				}
				else if (VirtualJoyaxis.inputDirection.x >= 0)
				{
					move = true;
				}
				//Shoot
				if (VirtualJoybuttons.buttonShoot)
				{
					shoot = true;
				}
				else if (!VirtualJoybuttons.buttonShoot)
				{
					shoot = false;
				}
				//Jump
				if (defender.grounded)
				{
					// A jump resets jumpTime to jumpDelay, and it counts down only on the ground,
					// so the next jump needs jumpDelay seconds of ground contact.
					if (VirtualJoybuttons.buttonJump && jumpTime <= 0)
					{
						jumpTime = jumpDelay;
						jump = true;
					}
					else if (jumpTime > 0)
					{
						jumpTime -= Time.deltaTime;
					}
				}
				//Break
				if (VirtualJoybuttons.buttonPick)
				{
					breaks = true;
				}
				else if (!VirtualJoybuttons.buttonPick)
				{
					breaks = false;
				}
				//Pick
				if (VirtualJoybuttons.buttonPick)
				{
					pick = true;
				}
				else if (!VirtualJoybuttons.buttonPick)
				{
					pick = false;
				}
			}
			else
			{
				//Not mobile platform - PC - Controls Defender with keyboard keys and game pad
				if (Input.GetAxis(moveAxis) < 0)
				{
					move = true;
				}
				else if (Input.GetAxis(moveAxis) >= 0)
				{
					move = true;
				}
				//Shoot
				if (Input.GetKeyDown(Config.buttonShoot))
				{
					shoot = true;
				}
				else if (!Input.GetKey(Config.buttonShoot))
				{
					shoot = false;
				}
				//Jump
				if (defender.grounded)
				{
					if (Input.GetKeyDown(Config.buttonJump) && jumpTime <= 0)
					{
						jumpTime = jumpDelay;
						jump = true;
					}
					else if (jumpTime > 0)
					{
						jumpTime -= Time.deltaTime;
					}
				}
				//Break
				if (Input.GetKeyDown(Config.buttonPick))
				{
					breaks = true;
				}
				else if (!Input.GetKey(Config.buttonPick))
				{
					breaks = false;
				}
				//Pick
				if (Input.GetKeyDown(Config.buttonPick))
				{
					pick = true;
				}
				else if (!Input.GetKey(Config.buttonPick))
				{
					pick = false;
				}
			}
		}
	}

	void FixedUpdate()
	{
		//***Move***
		if (move)
		{
			// Force is applied while input times velocity stays below maxSpeed; full right input
			// at 7 units/s with maxSpeed 7 gives 7, which is not below 7, so no force is added.
			// Pushing against the motion gives a negative product, so force is applied. The
			// keyboard axis and the virtual stick are summed on every platform.
			if ((Input.GetAxis(moveAxis) + VirtualJoyaxis.inputDirection.x) * 
			    rig.velocity.x < maxSpeed)
			{
				rig.AddForce(Vector2.right * (Input.GetAxis(moveAxis) + 
				                              VirtualJoyaxis.inputDirection.x) * moveForce);
			}
			// The clamp keeps the sign of the velocity and caps horizontal speed at maxSpeed.
			if (Mathf.Abs(rig.velocity.x) > maxSpeed)
			{
				rig.velocity = new Vector2(Mathf.Sign(rig.velocity.x) * maxSpeed, rig.velocity.y); 
			}
			move = false;
		}
		//-----------
		//***Jump***
		if (jump)
		{
			anim.SetTrigger("Jump");
			// Multiplying by mass makes the acceleration independent of the ship's mass.
			rig.AddForce(transform.up * rig.mass * jumpForce);
			jump = false;
		}
		//---------
		//***Break***
		if (breaks)
		{
			defender.blr.SetActive(true);
			defender.bll.SetActive(true);
			// While braking is held, drag rises by 4 and the brake lights stay on.
			rig.drag = baseDrag + 4f;
		}
		else
		{
			defender.blr.SetActive(false);
			defender.bll.SetActive(false);
			rig.drag = baseDrag;
		}
		///-----------
	}
}
