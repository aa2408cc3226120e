/*
 * Start caches the first Collider2D, MeshRenderer, Rigidbody2D and ParticleSystem found on this
 * object or its children, for other scripts; the fields stay null before Start.
 */
using UnityEngine;

public class EggPiece : MonoBehaviour
{
	[HideInInspector] public Collider2D myCollider;
	[HideInInspector] public MeshRenderer MyMR;
	[HideInInspector] public Rigidbody2D MyRB2D;
	[HideInInspector] public ParticleSystem MyPS;
	
	void Start()
	{
		myCollider = GetComponentInChildren<Collider2D>();
		MyMR = GetComponentInChildren<MeshRenderer>();
		MyRB2D = GetComponentInChildren<Rigidbody2D>();
		MyPS = GetComponentInChildren<ParticleSystem>();
	}
}
