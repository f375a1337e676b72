/*
 * Builds a material from the fisheye shader at start and gives it IndieEffects' shared render
 * texture each frame. After the camera renders, it draws that material over the full screen with a
 * distortion strength scaled for the screen's aspect.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Indie Effects/Fisheye")]
[RequireComponent(typeof(UnityEngine.Camera))]
public class FisheyeEffect : MonoBehaviour
{
	public  	float strengthX = 0.2f;
	public  	float strengthY = 0.2f;
	public  	Shader fishEyeShader;
	private  	Texture2D tex;
	private  	Material fisheyeMaterial;
	
	public 	virtual 	void  Start (){
		fisheyeMaterial = new Material(fishEyeShader);
	}
	
	public 	virtual 	void  Update (){
		fisheyeMaterial.mainTexture = IndieEffects.renderTexture;
	}
	
	public 	virtual 	void  OnPostRender (){
		float aspect = 0.15625f;
		// fixer is the aspect ratio, so horizontal strength is stretched to match. At 1920x1080 it
		// is about 1.78, and strengthX 0.2 becomes 0.2*1.78*0.15625, about 0.056. strengthY 0.2
		// becomes 0.03125.
		float fixer = (float)Screen.width / Screen.height;
		fisheyeMaterial.SetVector("intensity", new Vector4(strengthX * fixer * aspect, strengthY * aspect, strengthX * fixer * aspect, strengthY * aspect));
		IndieEffects.FullScreenQuad(fisheyeMaterial);
	}
	
}
