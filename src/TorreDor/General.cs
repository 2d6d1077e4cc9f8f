/*
 * Reads the single configVersion integer from the config JSON and exposes it read-only.
 */
using UnityEngine;
using calmefen;
using Alsanor.Foundation.Json;
using Alsanor.Lambda;

namespace TorreDor
{
	public class General : IGeneral, IUpdateable
	{
        public int configVersion { get; private set; }

        public void Update(JSONNode data)
		{
			configVersion    = data.GetInt("configVersion");
		}
	}
}
