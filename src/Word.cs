/*
 * Trackable word with its text, size, letter mask image and letter bounding boxes.
 */
using UnityEngine;


public interface Word : Trackable
{
	string StringValue
	{
		get;
	}

	Vector2 Size
	{
		get;
	}

	Image GetLetterMask();

	RectangleData[] GetLetterBoundingBoxes();
}
