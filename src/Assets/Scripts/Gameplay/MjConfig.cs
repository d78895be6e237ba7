using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

// One way the player's opening hand is helped: tiles of one suit (type 0-2, 3 any, -1 none), honours, pairs
public class MjCheat
{
	public float percent;
	public int type, typeMin, typeMax, windMin, windMax, pairMin, pairMax;
}

// The stages 0..39: coins per point, AI mode, opening-hand help (Resources/MjConfig)
public class MjConfig
{
	static MjConfig config;
	JSONNode data;

	public static MjConfig Instance
	{
		get
		{
			// Created on first use; the file is loaded and parsed once.
			if (config == null)
				config = new MjConfig();
			return config;
		}
	}

	MjConfig()
	{
		// Needs a TextAsset named MjConfig under Resources, with "point", "ai" and "cheat" arrays
		// indexed by stage.
		data = JSONNode.Parse(Resources.Load<TextAsset>("MjConfig").text);
	}

	public static int PointValue(int stage)
	{
		// Static, unlike GetAI, but reads the same instance.
		return Instance.data["point"][stage].AsInt;
	}

	public int GetAI(int stage)
	{
		return data["ai"][stage].AsInt;
	}

	public List<MjCheat> getCheatByStage(int stage)
	{
		List<MjCheat> cases = new List<MjCheat>();
		JSONNode stages = data["cheat"];
		// Stages past the end of "cheat" get no help: an empty list, not an error.
		if (stage >= stages.Count)
			return cases;
		JSONNode list = stages[stage];
		for (int i = 0; i < list.Count; i++)
		{
			JSONNode c = list[i];
			cases.Add(new MjCheat
			{
				percent = c["percent"].AsFloat,
				type = c["type"].AsInt,
				typeMin = c["typeMin"].AsInt,
				typeMax = c["typeMax"].AsInt,
				windMin = c["windMin"].AsInt,
				windMax = c["windMax"].AsInt,
				pairMin = c["pairMin"].AsInt,
				pairMax = c["pairMax"].AsInt
			});
		}
		return cases;
	}
}
