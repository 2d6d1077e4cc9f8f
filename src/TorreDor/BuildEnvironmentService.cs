/*
 * Reads the build environment once from a Resources config asset and reports it to tracking as a
 * numeric env parameter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Tracking.Parameters;

namespace TorreDor
{
	public static class BuildEnvironmentService
	{
		public class TrackingParameterProvider : IParameterProvider
		{
			public void AddParametersTo(Dictionary<string, object> data)
			{
				// Mapping: Production is 0, CI is 1 and Staging is 2, while Unknown and any other
				// value keep 4.
				int envEnum = 4;
				switch (type)
				{
					case BuildEnvironmentTypeId.CI:
						envEnum = 1;
						break;
					case BuildEnvironmentTypeId.Staging:
						envEnum = 2;
						break;
					case BuildEnvironmentTypeId.Production:
						envEnum = 0;
						break;
					case BuildEnvironmentTypeId.Unknown:
						break;
				}

				data["env"] = envEnum;
			}
		}

		private static BuildEnvironmentTypeId _type;

		public static BuildEnvironmentTypeId type
		{ 
			get
			{
				if (!_checkedRessources)
				{
					// The flag is set before loading, so a failed load is not retried and type
					// keeps its default value.
					_checkedRessources = true;

					try
					{
						var cfg = Resources.Load<BuildEnvironmentConfig>("BuildEnvironmentConfig");
						_type = cfg.buildEnvironment;
					} catch (Exception e) {
						Log.Error("BUILD ENVIRONMENT : COULD NOT READ FROM RESOURCES " + e);
					}
				}

				return _type;
			}
		}

		private static bool _checkedRessources = false;
	}
}
