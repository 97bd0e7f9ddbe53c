/*
 * Describes the decoration of one tech-tree entry: a poster key with its position and rotation,
 * and sticker keys with their positions, next to two Savable flags for its unlock state. The
 * constructor appends the image suffix from DictionaryDeserializer to a fixed set of poster and
 * sticker keys, so only those keys point to a variant image.
 */
using System;
using UnityEngine;

// this one is saved in the xml
[Serializable]
public class TechtreeDecorationData
{
	[JalteVex.Garvavik.Savable]
	private bool _unlocked = false;
	[JalteVex.Garvavik.Savable]
	private bool _mark_for_unlock = false;
	
	

    public string posterKey; // key to the art library for speeches
	public Vector2 posterposition;
	public float rotation = 0f;
	
	public String[] stickerKeys;
	public Vector2[] stickerpositions;
	
	public TechtreeDecorationData (string posterKey, Vector2 posterposition, float rotation = 0
		, string[] stickerKeys = null, Vector2[] stickerpositions = null
		)
	{
		this.posterKey = posterKey;
		if(this.posterKey != null)
		{
			if(this.posterKey.Equals("global_age") || this.posterKey.Equals("jet_age") || this.posterKey.Equals("modern_age") || this.posterKey.Equals("unlock_fokker_VIII"))
			{
				this.posterKey = this.posterKey + DictionaryDeserializer.GetImageSuffix();
			}
		}
		this.posterposition = posterposition;
		
		this.rotation = rotation;
		
		this.stickerKeys = stickerKeys;
		
		// The caller's stickerKeys array is stored by reference and rewritten in place, so the
		// caller sees the suffixed keys too; a null array makes the loop bound 0 and skips it.
		for(int i = 0; i < (stickerKeys != null ? stickerKeys.Length : 0); i++)
		{
			string stickerKey = this.stickerKeys[i];
			if(stickerKey.Equals("global_age_sticker") || stickerKey.Equals("jet_age_sticker") || stickerKey.Equals("mission_completed") || stickerKey.Equals("modern_age_sticker") || stickerKey.Equals("pioneer_age_sticker") || stickerKey.Equals("unlock_city") || stickerKey.Equals("unlock_new"))
			{
				this.stickerKeys[i] = stickerKey + DictionaryDeserializer.GetImageSuffix(); 
				
			}
		}
		this.stickerpositions = stickerpositions;
	}
	
	public bool unlocked
	{
		get { return _unlocked; }
		set { _unlocked = value; }
	}
	
	public bool mark_for_unlock
	{
		get { return _mark_for_unlock; }
		set { _mark_for_unlock = value; }
	}
}
