/*
 * Base contract with a trackable type, a string name and an integer ID.
 */
using System;

public interface Trackable
{
	TrackableType Type
	{
		get;
	}

	string Name
	{
		get;
	}

	int ID
	{
		get;
	}
}
