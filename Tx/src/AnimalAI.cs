/*
	AnimalAI

	Requires Charachtercontroller
 	Simple Ai for animals navigates between waipoints, has pretty basic aniamtions.
*/
using System.Collections.Generic;
using UnityEngine;
using EvteLio.Tx.Helpers;
using EvteLio.Tx.JObjectSerialization;
using EvteLio.Tx.View;

/// <summary>
/// Moves a child "Critter" between waypoints with its CharacterController. With no waypoints it
/// only idles.
/// </summary>
[System.Serializable]
public class AnimalAI : MonoBehaviour {

	//The speed of the critter when walking
	public float walkSpeed;

	//The speed of the critter when flee/running
	public float runSpeed;

	//A list that holds the waypoints the critter will be walking between
	[SerializeField] public List<Transform> _wayPointsList;

	private CharacterController _char;

	//Searches the children of the gameobject for the object that has the animator component.
	private Animator _anim;

	//current speed of the critter
		private float _speed ;
	//The minimun idle time between walks/runs
	public float minIdleTime = 1.0f;

	//The maximum idle time between walks/runs
	public float maxIdleTime = 5.0f;

	//probability that the animal idles or runs. 0.0f is idle only or runonly. default (0.5f) has 50-50 change at run or idle at next waypoint.
	[HideInInspector]
	public float idleProbability = 0.5f;
	/// <summary>
	/// In the checks below, Random.Range(-1+p, p) is negative with chance 1-p, so each outcome has
	/// chance p. For example, p=0.2 gives the range -0.8..0.2, which picks idle or run 20% of the
	/// time.
	/// </summary>
	[HideInInspector]
	public float runProbability = 0.5f;

	//Value from 0 - 1 that will set the animation to death if below 0.
	public float life = 1.0f;

	//Current waypoint the critter is walking to + set to 0 when the script starts
	private int currentWayPoint = 0;

	//Should the critter always loop or once it reaches the end of it's wayPointsList should it stop in idle.
	private bool loop = true;

	//Is the script running in Idle only mode.
	private bool _onlyIdle;
	[SerializeField][HideInInspector]
	public int _wayPointNr = 0;
	[HideInInspector][SerializeField]
	public string _wayPointNrString;

	[HideInInspector][SerializeField]
	public float _wayPointGenOffset;

	[SerializeField][HideInInspector]
	private GameObject _critter;
	
	
	/// <summary>
	/// Needs a child named "Critter" with a CharacterController and an Animator, or the lookups
	/// below fail.
	/// </summary>
	void Start () {

		//Searches the children of the gameobject for the object that has the animator component.
		_critter = this.transform.FindChild("Critter").gameObject;
		_char = _critter.gameObject.GetComponent<CharacterController>();
		_anim = _critter.gameObject.GetComponent<Animator>();
		
			if(_wayPointsList.Count > 0){ //If we have waipoints randomize start
				// Idles with chance idleProbability. Otherwise it runs with chance runProbability
				// and walks the rest of the time.
				if (Random.Range(-1.0f + idleProbability, idleProbability) < 0.0f) { //randomize idle percantage
				if (Random.Range(-1.0f + runProbability, runProbability) < 0.0f) { //randomize run percantage
				Walk();
					} else {
				Run();
			}
		} else {
			Idle();
			}
		} else { //NoWayPoint Idle script
				_onlyIdle = true;
				// The interval is chosen once, so idle-only animals repeat at a fixed rate.
				InvokeRepeating("Idle",0,Random.Range(minIdleTime,maxIdleTime));
		}
	}

	public void RandomizeWaypointPosition() {
		for (int i = 0; i < _wayPointsList.Count; i++) { //Move them a litle randomly
						// The int overload excludes the max, so each waypoint shifts -2, -1, 0 or
						// 1 along its own x.
						_wayPointsList[i].transform.Translate(Vector3.right * Random.Range(-2,2)); 
					}
	}
	
	void OnDrawGizmos() {
		Gizmos.color = Color.blue;
		if (_wayPointsList.Count > 0) {
			for (int i = 0; i < _wayPointsList.Count - 1 ; i++) {
				Gizmos.DrawLine(_wayPointsList[i].position,_wayPointsList[i + 1].position);
			}
			// Closes the loop from the last waypoint back to the first.
			Gizmos.DrawLine(_wayPointsList[_wayPointsList.Count - 1].position,_wayPointsList[0].position);
		}
		
	}
	/// <summary>
	/// Moves only while speed is above zero. Once life is 0 or less, Die runs every frame.
	/// </summary>
	void Update()
	{	
		if(_speed > 0.0f && life >0.0f)
		{
			Move();
		}
		if(life <= 0.0f)
		{
			Die();
		}
	}
	void Idle() //Idle function randomizes Idle1 or Idle2 after a random waitng time between min and max
	{
		_speed =  0f;
		
		// Gives State 0 about 87% of the time (1/1.15) and -1 otherwise.
		if (Random.Range(-1.0f,0.15f) < 0.0f ) {
			_anim.SetInteger("State", 0);
		} else { 
			_anim.SetInteger("State", -1);
		}

		// In idle-only mode, InvokeRepeating schedules the next Idle, so nothing else is queued.
		if (_onlyIdle == false) {
			if(Random.Range(-1.0f + runProbability, runProbability) < 0.0f)
			{
				Invoke("Walk", Random.Range(minIdleTime,maxIdleTime));
			} else{
				
				Invoke("Run", Random.Range(minIdleTime,maxIdleTime));			
			}
		}
	}	
	void Walk()
	{
		// The index advances before moving, so the first trip from Start heads to waypoint 1, not
		// 0.
		currentWayPoint ++;
		_speed = walkSpeed;
		_anim.SetInteger("State", 1);
		
	}
	void Run()
	{
		currentWayPoint ++;
		_speed = runSpeed;
		// Gives State 2 two-thirds of the time and State 3 otherwise.
		if(Random.Range(-0.5f,1f) > 0.0f)
		{
			_anim.SetInteger("State", 2);
		}
		else
		{
			_anim.SetInteger("State", 3);
		}
		
	}
	void Move()
	{

		if(currentWayPoint < _wayPointsList.Count)
		{
			Vector3 targetPos = _wayPointsList[currentWayPoint].position;
			Vector3 dir = targetPos - _critter.transform.position;
			// Counts as arrived within 0.35 units.
			if(dir.magnitude < 0.35f) { //if animal has reached the waypoint 
				// Same odds as in Start.
				if (Random.Range(-1.0f + idleProbability, idleProbability) <= 0.0f) { //randomize idle percantage
					if (Random.Range(-1.0f + runProbability, runProbability) <= 0.0f) { //randomize run percantage
						Walk();
					} else{
						Run();			
					}
				} else {
					Idle();
					}
			}
			else
			{
				Quaternion rot = Quaternion.LookRotation(targetPos - _critter.transform.position);
				// Turns a 5*deltaTime fraction of the way toward the target each frame.
				_critter.transform.rotation = Quaternion.Slerp(_critter.transform.rotation, rot, 5 * Time.deltaTime);
				// dir is normalized, so speed is in units per second whatever the distance left.
				_char.Move(dir.normalized * _speed * Time.deltaTime);
			}
		//If we reached last waypoint, loop back to start.
		} else if(loop)
		{
			// Past the last index, one frame only resets to 0. Movement resumes on the next frame.
			currentWayPoint = 0;
		} 
	}
	void Die()
	{
		_speed = 0f;
		_anim.SetInteger("State", -2);
		
	}

	/// <summary>
	/// Each call places the new waypoint 0.5 units further ahead (0.5, 1.0, 1.5...) and names it
	/// "&lt;name&gt;_WayPoint_&lt;n&gt;".
	/// </summary>
	public Transform GenerateWaypoints () {
		_wayPointNr++;
		_wayPointGenOffset = _wayPointGenOffset + 0.5f;
		GameObject instanceWayPoint = new GameObject();
		instanceWayPoint.transform.parent = this.transform;
		instanceWayPoint.AddComponent("AnimalAIWayPointsGizmo");
		instanceWayPoint.transform.rotation = this.gameObject.transform.rotation;
		instanceWayPoint.transform.position = this.gameObject.transform.position;
		instanceWayPoint.transform.Translate(Vector3.forward * _wayPointGenOffset, Space.Self);
		instanceWayPoint.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		instanceWayPoint.name = this.gameObject.name +"_WayPoint_"+ _wayPointNr.ToString();
		_wayPointsList.Add(instanceWayPoint.transform);
		return instanceWayPoint.transform;
	}

	public void Serialize(Dictionary<string, object> data){
		data.Add("walkSpeed", walkSpeed);
		data.Add("runSpeed", runSpeed);
		data.Add("minIdleTime", minIdleTime);
		data.Add("maxIdleTime", maxIdleTime);
		data.Add("idleProbability", idleProbability);
		data.Add("runProbability", runProbability);
		data.Add("life", life);

		// Waypoints are stored in local space as arrays.
		List<float[]> waypoints = new List<float[]>();
		foreach(Transform trans in _wayPointsList){
			waypoints.Add(SerializationHelper.Vector3ToArray(trans.localPosition));
		}
		data.Add("waypoints", waypoints);
	}

	/// <summary>
	/// Waypoints are appended through GenerateWaypoints, so any existing ones are kept. The counter
	/// and offset continue from their current values.
	/// </summary>
	public void Deserialize(JObject data){
		walkSpeed = data.GetValue("walkSpeed").AsFloat();
		runSpeed = data.GetValue("runSpeed").AsFloat();
		minIdleTime = data.GetValue("minIdleTime").AsFloat();
		maxIdleTime = data.GetValue("maxIdleTime").AsFloat();
		idleProbability = data.GetValue("idleProbability").AsFloat();
		runProbability = data.GetValue("runProbability").AsFloat();
		life = data.GetValue("life").AsFloat();

		JArray waypoints = data.GetArray("waypoints");

		foreach(JObject obj in waypoints.arrayValues){
			Transform trans = GenerateWaypoints();
			JArray arr = (JArray)obj;
			trans.localPosition = arr.AsVector3();
		}
	}
}
