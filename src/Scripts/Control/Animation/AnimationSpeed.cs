/*
 * At Awake, sets every state of the attached Animation to speed.
 */
using UnityEngine;

public class AnimationSpeed : MonoBehaviour
{
	public float speed = 1;
	
	void Awake(){
		AlterSpeed();
	}
	
	void AlterSpeed(){
		if(animation==null){
			return;
		}
		
		foreach(AnimationState state in animation){
			state.speed=speed;
		}
	}
}
