// Stand-in for the Parse cloud save: one JSON user file per Facebook id, in persistentDataPath/Parse/.
using UnityEngine;

public class ParsePersistence : LocalPersistence
{
	protected override string FileName { get { return "Parse/" + FB.UserId + ".json"; } }
}

public class ParseConfig
{
}

public class ParseRequestManager : MonoBehaviour
{
}

public class DynamicParseInitializeBehaviour : MonoBehaviour
{
}
