/*
 * Moves replay bytes between a TMemoryStream and base64 text. The string constructor decodes
 * base64 into a new stream and attaches a binary reader. getDataAsStrAndClose rewinds, encodes and
 * closes. With DEBUG_REPLAY_ON the last saved stream is kept in a static field and reused, and an
 * empty string is returned.
 */
using UnityEngine;
using System.IO;
using System;
using Prot2D.MemStream;

namespace Prot2D.Replay{
	public class ReplayMemoryStream : TMemoryStream {
		protected static MemoryStream  	lastBattleSaved;
		
		public ReplayMemoryStream():base(true){}
		public ReplayMemoryStream(string data):base(false) {
			if(MediaReplay.DEBUG_REPLAY_ON){
				lastBattleSaved.Position 	= 0;
				memStream				 	= lastBattleSaved;
			}else{
				byte[] 			bytes 		= Convert.FromBase64String(data);
				MemoryStream	mem			= new MemoryStream(bytes.Length);
				BinaryWriter	bw	 		= new BinaryWriter(mem);
				bw.Write(bytes);
				setMemoryStream(mem);
				setBinaryReader(new BinaryReader(mem));
			}
		}
		
		public string getDataAsStrAndClose() {
			memStream.Position 				= 0;
			string base64Text				= string.Empty;
			if( MediaReplay.DEBUG_REPLAY_ON){
			 	lastBattleSaved	 			= getMemoryStream();
			}else{
				base64Text 					= getBase64Str();	
			}
			close();
			
			return base64Text;
		}
	}
}
