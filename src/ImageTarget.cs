/*
 * Image target contract: its type, a two-dimensional size, and named virtual buttons it creates,
 * finds, lists and destroys.
 */
using System.Collections.Generic;
using UnityEngine;


public interface ImageTarget : Trackable
{
	ImageTargetType ImageTargetType
	{
		get;
	}

	Vector2 GetSize();

	void SetSize(Vector2 size);

	VirtualButton CreateVirtualButton(string name, RectangleData area);

	VirtualButton GetVirtualButtonByName(string name);

	IEnumerable<VirtualButton> GetVirtualButtons();

	bool DestroyVirtualButton(VirtualButton vb);
}
