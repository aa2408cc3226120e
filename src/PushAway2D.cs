/*
 * Pushes each non-kinematic rigidbody staying in this trigger away from its centre, plus a
 * sideways push toward the side it is on.
 */
using UnityEngine;

public class PushAway2D : MonoBehaviour {
	Transform MyTransform;

	// Use this for initialization
	void Start () {
		MyTransform = transform;
	}

	void OnTriggerStay2D(Collider2D coll) {
		Rigidbody2D myRB2D = coll.GetComponentInChildren<Rigidbody2D>();
		if(myRB2D == null || myRB2D.isKinematic) {return;}

		Vector3 collPos = myRB2D.transform.position;
		Vector2 dirNorm = collPos - MyTransform.position;
		dirNorm = dirNorm.normalized;
		Vector2 moveToDir = Vector2.right;
		if(collPos.x < MyTransform.position.x) {
			moveToDir *= -1;
		}
		myRB2D.AddForceAtPosition(dirNorm*7, MyTransform.position);
		myRB2D.AddForce(dirNorm*10 + moveToDir*5);
	}
}
