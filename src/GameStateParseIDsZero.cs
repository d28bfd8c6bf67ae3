/*
 * Both the constructor and parse accept a JSON map node but do nothing.
 */
using UnityEngine;
using SimpleJSON;

public class GameStateParseIDsZero
{
	public GameStateParseIDsZero(JSONNode mapNode){
		
	}
	public void parse(JSONNode mapNode){
	}


}
