/// <summary>
/// Where a file comes from. URLFILE is another name for URL.
/// </summary>
public enum TFILE_TYPE
{
	RESOURCE,
	LOCALFILE,
	URL,
	ANOTHER,
	STREAMINGASSET,
	URLFILE = URL
}

/// <summary>
/// An ANIMATABLE model comes back as the prefab; any other is instantiated. A character is ANIMATABLE.
/// </summary>
public enum E_MODELTYPE
{
	ANIMATABLE,
	staticObj,
	character = ANIMATABLE
}
