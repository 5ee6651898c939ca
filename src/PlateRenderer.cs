/*
 * Renders a licence plate into the camera's target texture on demand. changeText sets the plate
 * text and country code, shows the EU emblem for listed countries, and renders once. OnPostRender
 * then disables the camera, so the texture keeps that frame until the next call.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PlateRenderer : MonoBehaviour 
{
	public Camera plateCamera;
	public GameObject euGO;
	public TextMesh textMesh;
	public TextMesh countryTextMesh;
	public List<string> euMembers;

	private static PlateRenderer _instance;
	
	public static PlateRenderer instance 
	{
		get
		{
			if (_instance == null) 
			{
				_instance = FindObjectOfType<PlateRenderer>();
			}
			return _instance;
		}
	}
	
	public void Awake ()
	{
		if (_instance == null)
		{
			_instance = this;
		}
		else
		{
			DestroyObject(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
	}

	public void changeText(string text)
	{
		plateCamera.targetTexture.Release();

		euGO.SetActive(isEUMember());
		textMesh.text = text;
		countryTextMesh.text = OnlineSettings.instance.settings.countryCode;
		plateCamera.Render();
	}
	
	public bool isEUMember()
	{
		return euMembers.Contains(OnlineSettings.instance.settings.countryCode);
	}
	
	void OnPostRender()
	{
		plateCamera.enabled = false;
	}
}
