/// <summary>
/// Runs a helicopter through a state machine in Update: spin up and climb, fly to the target at
/// flight height, descend to the ground, then wind the rotor down and switch off. SetTarget with
/// reset places it 60 units behind the target, already flying. Without reset it starts a takeoff
/// unless the helicopter is already en route.
/// </summary>
[System.Serializable]
public class Helicopter : UnityEngine.MonoBehaviour
{
	public UnityEngine.Transform rotor;
	public int state = 1;//0-off 1-stopRotor 2-flyUp 3-fly to target 4-flyDown 
	private float rotorSpeed = 180;
	private float flyRotorSpeed = 800;
	private float rotorAcceleration = 500;
	private float upSpeed = 5;
	private float speed = 20;
	private float flyHeight = 12;
	private UnityEngine.Vector3 target = UnityEngine.Vector3.zero;

	public virtual void Start () 
	{	
	}

	public virtual void SetTarget (UnityEngine.Vector3 t, bool reset) 
	{
		target = t;
		if (reset)
		{
			state = 3;
			transform.position = target + new UnityEngine.Vector3(0, flyHeight, -60);//start pos
			transform.eulerAngles = UnityEngine.Vector3.zero;
			rotorSpeed = flyRotorSpeed;
		}
		else if (state != 3)
			state = 2;
	}

	public virtual void Update () 
	{
		switch (state)
		{
		case 1://stopRotor
			if (rotorSpeed > 5)
				rotorSpeed -= UnityEngine.Time.deltaTime*rotorSpeed;
			else
				state = 0;
			break;
			
		case 2://flyUp
			// The rotor spins up at 500 per second before climbing starts, e.g. from the starting
			// 180 to 800 in 1.24 seconds.
			if (rotorSpeed < flyRotorSpeed)
				rotorSpeed += UnityEngine.Time.deltaTime*rotorAcceleration;
			else		
			{
				if (transform.position.y < flyHeight)
				{	
					UnityEngine.Vector3 pos = transform.position;
					pos.y = transform.position.y + UnityEngine.Time.deltaTime*upSpeed;
					transform.position = pos;
				}
				else
					state = 3;
			}			
			break;
		case 3://flyto target			
			transform.LookAt(target + new UnityEngine.Vector3(0, flyHeight, 0));
			transform.position += transform.forward*speed*UnityEngine.Time.deltaTime;
			// Arrival is within 3 units (squared distance 9) of the point above the target.
			if (UnityEngine.Vector3.SqrMagnitude(target + new UnityEngine.Vector3(0, flyHeight, 0) - transform.position) < 9)
				state = 4;
			break;
		case 4://flyDown
			if (transform.position.y > 0)
			{	
				UnityEngine.Vector3 pos = transform.position;
				pos.y = transform.position.y - UnityEngine.Time.deltaTime*upSpeed;
				transform.position = pos;
			}
			else
			{				
				UnityEngine.Vector3 pos = transform.position;
				pos.y = 0;
				transform.position = pos;
				state = 1;
			}			
			break;
		case 0://off
			return;
		}

		// State 0 returns earlier, so the rotor stays still once off.
		rotor.Rotate(0, -UnityEngine.Time.deltaTime*rotorSpeed, 0);
	}
}
