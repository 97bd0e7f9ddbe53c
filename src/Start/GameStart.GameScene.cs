using UnityEngine;

public static partial class GameStart
{
	static void BuildGameScene()
	{
	}
}
