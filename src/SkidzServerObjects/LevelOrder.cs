/*
 * Server document carrying the ordered level IDs from its ordered_level_ids field.
 */
using System.Linq.Expressions;
using Kanga;

namespace SkidzServerObjects
{
  public class LevelOrder : ServerObjectDocument
  {
    public string[] orderedLevelIDs;

		protected override void AddMappings()
		{
			base.AddMappings();

      AddMapping("ordered_level_ids", () => orderedLevelIDs, false);
		}
	}
}
