/// <summary>
/// Sound settings: a byte speed, plus SFX and ambient switches that can be set, toggled with a bool
/// result, or queried.
/// </summary>
public interface ISFX
{
	void setSpeed (byte newSpeed);

	void setSFXOn (bool on);

	void setAmbientOn (bool on);

	bool toggleAmbient ();

	bool toggleSFX ();

	bool isSFXOn ();

	bool isAmbientOn ();
}
