/*
 * Holds per-hero tallies of kills, split by weapon or mount, plus a count of times killed, in
 * fields the save system stores by their SaveableField numbers. The KillType constructor builds a
 * one-event record with exactly one counter set to 1. The other constructor sets any mix of counts
 * directly, and every count defaults to 0.
 */
using BloodLust.helpers;
using TaleWorlds.CampaignSystem;
using TaleWorlds.SaveSystem;

namespace BloodLust
{
	public class BloodLustStruct
	{
		/// <summary>
		/// The numbers 1 to 6 identify each field in saved games, so they must stay unique and
		/// unchanged; renumbering would stop existing saves from loading these values.
		/// </summary>
		[SaveableField(1)]
		public int KillAmount;

		[SaveableField(2)]
		public int ThrowingKillAmount;

		[SaveableField(3)]
		public int ArrowKillAmount;

		[SaveableField(4)]
		public int BoltKillAmount;

		[SaveableField(5)]
		public int MountKillAmount;

        [SaveableField(6)]
        public int KilledAmount;

		public BloodLustStruct(int killAmount = 0, int throwingKillAmount = 0, int arrowKillAmount = 0, int boltKillAmount = 0, int mountKillAmount = 0, int killedAmount = 0)
		{
            KillAmount = killAmount;
			ThrowingKillAmount = throwingKillAmount;
			ArrowKillAmount = arrowKillAmount;
			BoltKillAmount = boltKillAmount;
			MountKillAmount = mountKillAmount;
            KilledAmount = killedAmount;
		}

        public BloodLustStruct(KillType killType)
        {
            KillAmount = 0;
            ThrowingKillAmount = 0;
            ArrowKillAmount = 0;
            BoltKillAmount = 0;
            MountKillAmount = 0;
            KilledAmount = 0;
            // Every counter starts at zero first, so a kill type with no matching case, or any
            // value outside the listed ones, yields an all-zero record. Example: KillType.Arrow
            // gives ArrowKillAmount 1 and everything else 0.
            switch (killType)
            {
                case KillType.Common:
                    {
                        KillAmount = 1;
                        break;
                    }
                case KillType.Arrow:
                    {
                        ArrowKillAmount = 1;
                        break;
                    }
                case KillType.Blot:
					{
						BoltKillAmount = 1;
						break;
					}
                case KillType.Throwing:
					    {
						    ThrowingKillAmount = 1;
                            break;
                        }
                case KillType.Mount:
                    {
                        MountKillAmount = 1;
                        break;
                    }
                case KillType.Killed:
                    {
                        KilledAmount = 1;
                        break;
                    }
            }
        }
        public override string ToString()
        {
            return $"BloodLustStruct(KillAmount: {KillAmount}, ThrowingKillAmount: {ThrowingKillAmount}, ArrowKillAmount: {ArrowKillAmount}, BoltKillAmount: {BoltKillAmount}, MountKillAmount: {MountKillAmount}, KilledAmount: {KilledAmount})";
        }
	}
}
