/*
 * A binary stream of simulation state for replays: while a battle is recorded the entities
 * (ITMemoryStream) write their values into it; while the replay runs they read them back in the
 * same order. LogAssertValue is the determinism check: recording writes the value, replaying reads
 * the recorded one and notes every difference (name, recorded and replayed value) in a log.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace Prot2D.MemStream
{
	public class TMemoryStream
	{
		// values closer than this count as equal
		private const float ASSERT_EPSILON = 0.0001f;

		protected MemoryStream memStream;
		protected BinaryWriter writer;
		protected BinaryReader reader;
		protected bool writing;

		// writing: a new, empty stream to record into; otherwise the stream to read is given with
		// setMemoryStream / setBinaryReader
		public TMemoryStream(bool writing) {
			this.writing = writing;
			if (writing) {
				memStream = new MemoryStream();
				writer = new BinaryWriter(memStream);
			}
		}

		public bool isWriting() {
			return writing;
		}

		public void setMemoryStream(MemoryStream stream) {
			memStream = stream;
			memStream.Position = 0;
		}

		public void setBinaryReader(BinaryReader binaryReader) {
			reader = binaryReader;
			reader.BaseStream.Position = 0;
		}

		public MemoryStream getMemoryStream() {
			return memStream;
		}

		// The whole stream as Base64 text (how a replay carries it).
		public string getBase64Str() {
			if (writer != null) {
				writer.Flush();
			}
			return Convert.ToBase64String(memStream.ToArray());
		}

		public void close() {
			if (writer != null) {
				writer.Flush();
			}
			writer = null;
			reader = null;
		}

		//-----------------------------------------------------------------------------------------

		public void WriteFloat(float value) { writer.Write(value); }
		public void WriteInt(int value) { writer.Write(value); }
		public void WriteString(string value) { writer.Write(value ?? string.Empty); }

		public float ReadFloat() { return reader.ReadSingle(); }
		public int ReadInt() { return reader.ReadInt32(); }
		public string ReadString() { return reader.ReadString(); }

		//-----------------------------------------------------------------------------------------

		public void LogAssertValue(float value, string name, StringBuilder log = null) {
			if (writing) {
				WriteFloat(value);
				return;
			}
			float recorded = ReadFloat();
			if (Math.Abs(recorded - value) > ASSERT_EPSILON) {
				logDifference(name, recorded.ToString("R"), value.ToString("R"), log);
			}
		}

		public void LogAssertValue(int value, string name, StringBuilder log = null) {
			if (writing) {
				WriteInt(value);
				return;
			}
			int recorded = ReadInt();
			if (recorded != value) {
				logDifference(name, recorded.ToString(), value.ToString(), log);
			}
		}

		public void LogAssertValue(string value, string name, StringBuilder log = null) {
			if (writing) {
				WriteString(value);
				return;
			}
			string recorded = ReadString();
			if (recorded != (value ?? string.Empty)) {
				logDifference(name, recorded, value, log);
			}
		}

		private static void logDifference(string name, string recorded, string replayed, StringBuilder log) {
			string line = name + ": recorded " + recorded + ", replayed " + replayed;
			if (log != null) {
				log.AppendLine(line);
			} else {
				Debug.LogWarning(line);
			}
		}
	}
}
