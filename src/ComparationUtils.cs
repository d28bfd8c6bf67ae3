/*
 * Evaluates a Comparation operator on two doubles or two strings, and turns an operator into its
 * symbol text. The numeric compare does the work, and compareAndLog passes its arguments straight
 * to it. The string overload also writes a pass or fail line to a stream the caller supplies.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

public static class ComparationUtils
{
	/// <summary>
	/// Returns false for an operator value that has no case here.
	/// </summary>
	public static bool compare(double v1, double v2, Comparation comp) {
		bool result = false;
		switch (comp) {
			case Comparation.less:
				result = v1 < v2;
				break;
			case Comparation.lessOrEqual:
				result = v1 <= v2;    
				break;
			case Comparation.equal:
				result = v1 == v2;   
				break;
			case Comparation.greater:
				result = v1 > v2;
				break;
			case Comparation.greaterEqual:
				result = v1 >= v2;	
				break;
			case Comparation.noEqual:
				result = v1 != v2;
				break;
		}
		return result;
	}
	
	public static bool compareAndLog(string compText, double serverValue, double gameValue, Comparation comp) {
		bool res =  compare(serverValue, gameValue, comp);
		return res;
	}
	
	public static string comparationStr(Comparation comp) {
		// An operator value with no case yields an empty string.
		string text = string.Empty;
		switch (comp) {
			case Comparation.less:
				text = "<";
				break;
			case Comparation.lessOrEqual:
				text = "<=";
				break;
			case Comparation.equal:
				text = "==";
				break;
			case Comparation.greater:
				text = ">";
				break;
			case Comparation.greaterEqual:
				text = ">=";	
				break;
			case Comparation.noEqual:
				text = "!=";
				break;
		}
		return text;
	}


	public static bool compare(string title,Stream stream, Comparation comp, string s1, string s2){
		bool result = false;
		// Only equal and noEqual are handled, so any other operator gives false. A null s1 throws
		// when Equals is called on it.
		switch (comp) {
		case Comparation.equal:
			result = s1.Equals(s2);
			break;
		case Comparation.noEqual:
			result = !s1.Equals(s2);
			break;
		}
		// Writes one UTF-16 line to the caller's stream: O for pass or X for fail, a tab, then the
		// title. The stream is left open.
		UnicodeEncoding uniencoding = new UnicodeEncoding();
		string str = (result?"O":"X") + "\t"+ title + Environment.NewLine;
		byte[] data = uniencoding.GetBytes(str);
		stream.Write(data, 0, data.Length);
		return result;

	}
}
