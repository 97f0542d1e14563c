/*
 * Names ten drawing modes, each pinned to a fixed integer from 0 to 9.
 */
using UnityEngine;

public enum DrawMode
{
	Pencil = 0,
	Brush = 1,
	Spray = 2,
	Scatter = 3,
	ScatterPro = 4,
	Rail = 5,
	Sand = 6,
	Pattern = 7,
	Paster = 8,
	Rainbow = 9,
}
