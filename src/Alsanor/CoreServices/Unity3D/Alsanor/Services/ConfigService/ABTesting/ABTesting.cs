/*
 * Filters A/B test configs down to those whose requirements all pass. Each test's requirements
 * dictionary becomes a list of key/value requirements. Each requirement is checked by the custom
 * validator for its key if one exists, otherwise by a default validator, and a key with neither
 * passes. The only default validator compares a minimum client version against the bundle version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsanor.DeviceInfo;
using Alsanor.Foundation.Json;
using Alsanor.Semver;
using Alsanor.Services.ConfigService;

namespace Alsanor.CoreServices.Unity3D.Alsanor.Services.ConfigService.ABTesting
{
  public static class ABTestRequirementValidators
  {
    /// <summary>
    /// A new dictionary is built on each call, and bundleVersion replaces Bundle.version when
    /// given. Both versions are parsed only when the validator runs. Example: app 1.2.0 against
    /// min_client_version 1.1.5 gives true, and against 1.3.0 gives false.
    /// </summary>
    internal static Dictionary<string, ABTestRequirementValidator> BuildDefaults(string bundleVersion = null)
    {
      return new Dictionary<string, ABTestRequirementValidator>()
      {
        {
          "min_client_version", new ABTestRequirementValidator(r =>
          {
            SemVersion appVersion = SemVersion.Parse(bundleVersion ?? Bundle.version);
            SemVersion minClientVersion = SemVersion.Parse(r.Value.AsString());
            return appVersion.CompareTo(minClientVersion) >= 0;
          })
        }
      };
    }

    internal static bool ValidateWith(
      ABTestRequirement req,
      Dictionary<string, ABTestRequirementValidator> defaultValidators,
      Dictionary<string, ABTestRequirementValidator> customValidators)
    {
      // A custom validator takes priority over a default one for the same key, and a key known to
      // neither counts as satisfied.
      if(customValidators.ContainsKey(req.Key))
        return customValidators[req.Key](req);
      return !defaultValidators.ContainsKey(req.Key) || defaultValidators[req.Key](req);
    }

    internal static bool ValidateWith(
      List<ABTestRequirement> reqs,
      Dictionary<string, ABTestRequirementValidator> defaultValidators,
      Dictionary<string, ABTestRequirementValidator> customValidators)
    {
      // All returns true for an empty list, so a test with no requirements passes.
      return reqs.All(req => ValidateWith(req, defaultValidators, customValidators));
    }

    public static bool ValidateWithDefaults(List<ABTestRequirement> req, Dictionary<string, ABTestRequirementValidator> customValidators)
    {
      return ValidateWith(req, BuildDefaults(), customValidators);
    }
  }

  public static class ABTestRequirements
  {
    public static List<ABTestRequirement> OfABTest(SbsAbTestConfig json)
    {
      // A null requirements dictionary yields an empty list rather than failing.
      return (json.requirements ?? new Dictionary<string, JSONNode>()).Cast<KeyValuePair<string, JSONNode>>().Select(
        kv => new ABTestRequirement(kv)).ToList();
    }

    public static List<SbsAbTestConfig> RequiredAbTestsOnly(
      List<SbsAbTestConfig> abTests,
      Dictionary<string, ABTestRequirementValidator> customValidators)
    {
      return abTests.Cast<SbsAbTestConfig>().Where(
        abTest => ABTestRequirementValidators.ValidateWithDefaults(ABTestRequirements.OfABTest(abTest), customValidators)).ToList();
    }
  }

  public struct ABTestRequirement
  {
    public readonly string Key;
    public readonly JSONNode Value;

    public ABTestRequirement(KeyValuePair<string, JSONNode> node)
    {
      Key = node.Key;
      Value = node.Value;
    }
  }

  struct ABTest
  {
    public readonly JSONArray Requirements;

    public ABTest(JSONObject abTestJson)
    {
      Requirements = abTestJson["requirements"].AsCollection();
    }
  }
}
