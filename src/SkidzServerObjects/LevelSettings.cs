/*
 * Server document for a level, mapping prefab_ids and xp_earned into its two fields.
 */
using System.Linq.Expressions;
using Kanga;

namespace SkidzServerObjects
{
  public class LevelSettings : ServerObjectDocument
  {
    public string[] prefabIDs;
    public int xpEarned;

		protected override void AddMappings()
		{
			base.AddMappings();

      AddMapping("prefab_ids", () => prefabIDs, false);
      AddMapping("xp_earned", () => xpEarned, false);
		}
	}
}
