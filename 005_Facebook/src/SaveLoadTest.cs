/*
 * Start and Update contain no statements, so this component does nothing.
 */
using KamisadoCore;
using KamisadoCore.Model;
using UnityEngine;
using Evolution;
using Evolution.Common;
using KamisadoCore.Controller;
using KamisadoCore.AI;

public class SaveLoadTest : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
