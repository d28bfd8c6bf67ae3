/*
 * Social platform login contract: Initialize, UnAuthenticate and GetPlatformName, while
 * Authenticate reports its outcome as a bool to the given callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public interface ISocialPlatform
{	
	void Initialize();

	void UnAuthenticate();

	string GetPlatformName();

	void Authenticate( Action<bool> callback );
}
