/*
 * Every frame, points the board renderer's material texture at IndieEffects' shared render
 * texture.
 */
using System;
using UnityEngine;

[Serializable]
public class Billboard : MonoBehaviour
{
	public  	Renderer board;
	
	public 	virtual 	void  Start (){
	}
	
	public 	virtual 	void  Update (){
		board.material.mainTexture = IndieEffects.renderTexture;
	}
	
}
