/*
 * Resolves the localization content ids for an entity's display name and description from its
 * dash-separated id. The id is turned into one word by running each dash-separated piece through
 * InitCap, then placed into "Entity%%" after "Name" or "Description". For example, "basic-turret"
 * gives the pieces "basic" and "turret", which are joined without the dash after "EntityName".
 */
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using RalneVia;
using RalneVia.DJLogging;
using RalneVia.Utils;
using Assets.Scripts.Utilities;
using RalneVia.SingletonSystem;
using UnityEngine;

namespace Assets.Scripts.Battles.Entities.Data
{
public class EntityLocalization
{
  public readonly ContentId DisplayNameContent;
  public readonly ContentId DescriptionContent;

  public EntityLocalization(string id)
  {
    var localization = Singletons.ExternalMainInstance.Get<LocalizationManager>();
    DJLog.Assert(localization != null, "LocalizationManager was not registered yet.");
    string displayName = DashToPascal(id);
    string format = "Entity%%";
    DisplayNameContent = localization.GetContentId(LogFormatter.Format(format, "Name", displayName));
    DescriptionContent = localization.GetContentId(LogFormatter.Format(format, "Description", displayName));
  }
  
  string DashToPascal(string id)
  {
    var builder = new System.Text.StringBuilder();
    var pieces = id.Split('-');
    foreach(var piece in pieces)
    {
      builder.Append(piece.InitCap());
    }

    return builder.ToString();
  }
}
}
