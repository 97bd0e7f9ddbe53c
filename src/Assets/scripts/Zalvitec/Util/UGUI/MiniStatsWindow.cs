/*
 * An Element2D subclass whose constructor, Awake, Start and Update all have empty bodies.
 */
using UnityEngine;

public class MiniStatsWindow: Element2D
{

	public MiniStatsWindow ()
	{

	}


	private void Awake()
	{}

	private void Start()
	{}

	private void Update()
	{}
}
