/*
 * Groups the sprites of one atlas into named animations and writes or reads that grouping as
 * binary. A sprite whose name ends in a digit and has an underscore joins the animation named by
 * the text before its last underscore. Every other sprite becomes a one-frame entry under its own
 * name. serialize and desSerialize use the same field order, so a change to one needs the same
 * change to the other.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;

[Serializable]
public class SpriteInfo {
	/// <summary>
	/// animationsDic
	/// key: Name animation
	/// list : ordered sprite names. Index are the frame order. 
	/// 
	/// </summary>

	public Dictionary<string, AnimationInfo> animationsDic;
	public string filePath;
	public string virtualName;
	public string name;
	public short numFrames;

    public SpriteInfo() {
        animationsDic = new Dictionary<string, AnimationInfo>();
    }
	


	/// <summary>
	/// The file name must contain a "/": "ui/icons" gives name "icons" and virtualName "ui", and
	/// without a "/" Substring gets -1 and throws. Frames of one animation must sit next to each
	/// other in sprites, because a run ends as soon as another name appears.
	/// </summary>
	public bool readFromSpriteFrames(Sprite[] sprites,string filename){

		filePath = filename;
		name = filename.Substring(filename.LastIndexOf("/") + 1);
		virtualName =  filename.Substring(0,filename.LastIndexOf("/"));

		List<string> frames = new List<string>();
		string currentAnimName = string.Empty;
		bool isAnim = false;

		for (int j = 0; j < sprites.Length; j++) {

			string spname = sprites[j].name;
			bool spnameEndNumber = char.IsNumber(spname[spname.Length - 1]);
            int indexAnimFrame = spname.LastIndexOf("_");
			// Example: "run_0", "run_1", "idle" give run with two frames and idle with one.
			// "tree2" has no underscore, so it stays a single frame.
			if (spnameEndNumber && indexAnimFrame != -1){

				int lf = spname.LastIndexOf('_');
				string previousNameFrame = spname.Substring(0,lf);

                bool isSameAnimation = currentAnimName.Equals(previousNameFrame);
				if (isSameAnimation){
					frames.Add(spname);
				}else{
					if(isAnim){
						AnimationInfo ai1 = new AnimationInfo(frames.ToArray());
						// A later run under a name already used is dropped here, while the Add
						// calls below throw on a repeated key.
						if(!animationsDic.ContainsKey(currentAnimName))
							animationsDic.Add(currentAnimName,ai1);
						frames.Clear();
					}
					frames.Add(spname);
					currentAnimName = previousNameFrame;
				}
				isAnim = true;
			}else{
				if(isAnim){
					AnimationInfo n2 = new AnimationInfo(frames.ToArray());
					animationsDic.Add(currentAnimName,n2);
					frames.Clear();
					isAnim = false;
				}

				string[] singleframe = new string[]{spname};

                AnimationInfo n2ncom = new AnimationInfo(singleframe);
				animationsDic.Add(spname,n2ncom);
			}
		}
		// Last frame
		if(isAnim){
			AnimationInfo n = new AnimationInfo(frames.ToArray());
			animationsDic.Add(currentAnimName,n);
		}


		//Optimización del diccionario esto obliga a los objetos de la lista a ser Struct!!!!!
		Dictionary<string,AnimationInfo> oldDic = animationsDic;
		animationsDic = new Dictionary<string, AnimationInfo>(oldDic.Count);
		
		foreach( string key in oldDic.Keys)
		{
			animationsDic.Add(key,oldDic[key]);
		}


		return true;
	}
	 
	public int getFrames(){
		return numFrames;
	}

    public string getAtlasTextureName() {
        return filePath;
    }



	public void serialize(Stream stream){
		
		BinaryWriter writer = new BinaryWriter(stream);
		
		// Layout: the entry count (-1 for no dictionary), then each key with its frame names, then
		// filePath, name and virtualName, then numFrames as a short. The writer is flushed but not
		// disposed, so the stream stays open for the caller.
		writer.Write(animationsDic != null ? animationsDic.Count : -1);
		if (animationsDic != null) {
			foreach (KeyValuePair<string, AnimationInfo> entry in animationsDic) {
				writer.Write(entry.Key);
				writeStrings(writer, entry.Value.animFrameNames);
			}
		}
		writeString(writer, filePath);
		writeString(writer, name);
		writeString(writer, virtualName);
		writer.Write(numFrames);
		writer.Flush();
		
	}
	
	public void desSerialize(Stream stream){
		
		BinaryReader reader = new BinaryReader(stream);

		int count = reader.ReadInt32();
		animationsDic   = count < 0 ? null : new Dictionary<string, AnimationInfo>(count);
		for (int i = 0; i < count; i++) {
			string key = reader.ReadString();
			animationsDic[key] = new AnimationInfo(readStrings(reader));
		}
		filePath        = readString(reader);
		name            = readString(reader);
		virtualName     = readString(reader);
		numFrames       = reader.ReadInt16();
	}

	static void writeString(BinaryWriter writer, string value){
		// Each string is preceded by a bool saying whether it exists, so null survives the round
		// trip. Arrays mark null the same way, with a length of -1.
		writer.Write(value != null);
		if (value != null)
			writer.Write(value);
	}

	static string readString(BinaryReader reader){
		return reader.ReadBoolean() ? reader.ReadString() : null;
	}

	static void writeStrings(BinaryWriter writer, string[] values){
		writer.Write(values != null ? values.Length : -1);
		if (values != null) {
			for (int i = 0; i < values.Length; i++)
				writeString(writer, values[i]);
		}
	}

	static string[] readStrings(BinaryReader reader){
		int length = reader.ReadInt32();
		if (length < 0)
			return null;
		string[] values = new string[length];
		for (int i = 0; i < length; i++)
			values[i] = readString(reader);
		return values;
	}

	[Serializable]
	public struct AnimationInfo{
		public string[] animFrameNames;
		
		public AnimationInfo(string[] animFrameNames){
			this.animFrameNames = animFrameNames;
		}
		
		public bool isAnimation(){
			// Counts as an animation only with two or more frames; animFrameNames must not be null
			// here.
			return animFrameNames.Length > 1;
		}
		
		public int getFramesNumber(){
			return animFrameNames.Length;
		}
	}

}
