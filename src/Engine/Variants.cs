using System;
using System.Collections.Generic;

namespace Engine
{
	// Alternative data per variant number ({"2": data, ..}); SetVariant applies the variant's data when there is one.
	public class Variants
	{
		Dictionary<string, object> variants;
		Action<object> apply;

		public Variants(Dictionary<string, object> variants, Action<object> apply)
		{
			this.variants = variants;
			this.apply = apply;
		}

		public void SetVariant(int variant)
		{
			object data;
			if (!variants.TryGetValue(variant.ToString(), out data))
				return;
			if (apply != null)
				apply(data);
		}
	}
}
