/*
 * Declares contracts for named configs, configs with a position and root string, objects that
 * accept and report a config, requesters that gather configs and return per-item results, and
 * pairwise matchers.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IConfig
{
    string Name { get; set; }
}

public interface IConfigGO : IConfig
{
    Vector3 Position { get; set; }
    string Root { get; set; }
}

public interface IConfigRequester
{
    bool ConfigMatch(IConfig _conf);
    bool Add(IConfig _conf);
    bool RequestComplete();
    List<IConfig> GetRequest();
    List<bool> GetResult();
}

public interface IConfigurable
{
    bool CanConfig(IConfig _conf);
    void Configure(IConfig _config);
    IConfig GetConfig();
}

public interface IMatcherConfig
{
    bool Match(IConfig _conf1, IConfig _conf2);
}
