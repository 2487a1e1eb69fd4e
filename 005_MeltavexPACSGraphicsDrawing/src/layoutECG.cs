/*
 * Numbers ECG layouts explicitly from 1 to 19, so default(layoutECG), which is 0, matches no
 * member.
 */
namespace Meltavex.PACS.Graphics.Drawing
{
	public enum layoutECG
	{
		onelead = 1,
		twoleads = 2,
		threeleads = 3,
		fourleads = 4,
		fiveleads = 5,
		sixleads = 6,
		twelveleads = 7,
		allLeads = 8,
		threebyfour = 9,
		threebyfour1r = 10,
		threebyfour3r = 11,
		threebyfive = 12,
		threebyfive1r = 13,
		threebyfive3r = 14,
		fourbyfour = 15,
		fourbyfour1r = 16,
		sixbytwo = 17,
		sixbytwo1r = 18,
		onebytwelve3r = 19
	}
}
