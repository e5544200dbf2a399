/*
 * Static current level and set of open levels; level 1 starts open, and SetStatus adds or removes
 * one level, with a repeated add having no effect.
 */
using System.Collections.Generic;

public static class LevelsInfo
{
	public const int LevelsCount = 3;

	public static int CurrentLevel = 1;

	private static HashSet<int> _openLevels = new HashSet<int> { 1 };

	public static int GetCurrentLevel()
	{
		return CurrentLevel;
	}

	public static void SetStatus(int level, bool open)
	{
		if (open)
		{
			_openLevels.Add(level);
		}
		else
		{
			_openLevels.Remove(level);
		}
	}

	public static bool IsOpen(int level)
	{
		return _openLevels.Contains(level);
	}
}
