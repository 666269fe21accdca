/*
 * Parses a one-off user change from a JSON stream and applies it to a user at most once per
 * Version. The constructor reads the fields through JsonUtil, turning the Resources object into
 * name and count pairs and the Experiments array into name and value pairs. TryExecuteMod records
 * the Version in AppliedMods, adds Credits and Exp, checks for a level-up, updates each resource
 * and saves through UserManager.
 */
using System.Collections.Generic;
using System.IO;

namespace Engine
{
	// A one-off change to a user, e.g. {"Version":3,"Message":"..","Credits":5000,"Exp":0,"Resources":{"Tickets":2},"Experiments":[{"Name":"HighRoller","Value":1}]}.
	public class UserMod
	{
		public int Version { get; set; }
		public string Message { get; set; }
		public double Credits { get; set; }
		public double Exp { get; set; }
		public List<Resource> Resources { get; set; }
		public List<Experiment> Experiments { get; set; }

		public UserMod(Stream stream)
		{
			Dictionary<string, object> d = JsonUtil.Read(stream);
			Version = JsonUtil.Int(d, "Version");
			Message = JsonUtil.Str(d, "Message");
			Credits = JsonUtil.Num(d, "Credits");
			Exp = JsonUtil.Num(d, "Exp");
			Resources = new List<Resource>();
			foreach (KeyValuePair<string, object> r in JsonUtil.Obj(d, "Resources"))
				Resources.Add(new Resource { Name = r.Key, Count = System.Convert.ToDouble(r.Value) });
			Experiments = new List<Experiment>();
			foreach (Dictionary<string, object> e in JsonUtil.Objs(d, "Experiments"))
				Experiments.Add(new Experiment { Name = JsonUtil.Str(e, "Name"), Value = JsonUtil.Int(e, "Value") });
		}

		// Runs once per Version for a user, and saves it.
		public bool TryExecuteMod(User user)
		{
			// A Version already in AppliedMods returns false and leaves the user untouched, so a
			// mod of the same Version is never applied twice.
			if (user.AppliedMods.Contains(Version))
				return false;
			user.AppliedMods.Add(Version);
			user.Credits += Credits;
			user.Exp += Exp;
			user.CheckLevelUp(true);
			foreach (Resource r in Resources)
				user.UpdateResource(r);
			UserManager.Instance.Save(true);
			return true;
		}
	}
}
