/*
 * Plain record of an experiment's name, salt, type and integer value.
 */
namespace Engine
{
	public class Experiment
	{
		public string Name { get; set; }
		public string Salt { get; set; }
		public string Type { get; set; }
		public int Value { get; set; }
	}
}
