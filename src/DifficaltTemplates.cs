/*
 * Holds static lookup tables for difficulty and tutorial setup: an enum of six color templates,
 * limits for points and color factors, a 6×6 chance grid, and five tutorial tables. Each tutorial
 * table has ten entries, the same count as tutorLevelsList. Their nested shapes match index by
 * index, so changing one entry means changing the same index in the others. tutorColors mirrors
 * tutorPositions list for list and element for element. tutorWordsOnFloor counts those lists per z
 * layer, and tutorPosList holds the same points grouped by layer.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class DifficaltTemplates 
{
	/// <summary>
	/// Values run 1 through 6, not 0 through 5. The six members match the six rows and columns of
	/// ColorChanceTemplates and the value of maxPointsToSpend.
	/// </summary>
	public enum DiffColorTemplates
	{
		noChars = 1,
		oneChar = 2,
		oneFirstChar = 3,
		twoCharsOneColor = 4,
		twoCharsDiffColors = 5,
		threeCharsDiffColors = 6,
	}
	public const int maxPointsToSpend = 6;
	/// <summary>
	/// The two factors below bound a closed range from 0.1 to 1.0, so the lower end never reaches
	/// zero.
	/// </summary>
	public const float maxColorFactor = 1.0f;
	public const float minColorFactor = 0.1f;

	/// <summary>
	/// Each row climbs by one to a peak of 6 and then falls by one, and the peak moves one column
	/// left per row. The entry at row r, column c is 6 - |r + c - 5|, so the grid is symmetric and
	/// every value lies in 1..6. Example: r = 2, c = 1 gives 6 - |3 - 5| = 4, the third row's
	/// second entry.
	/// </summary>
	public static int [] [] ColorChanceTemplates =
	{
		new int[] {1, 2, 3, 4, 5, 6},
		new int[] {2, 3, 4, 5, 6, 5},
		new int[] {3, 4, 5, 6, 5, 4},
		new int[] {4, 5, 6, 5, 4, 3},
		new int[] {5, 6, 5, 4, 3, 2},
		new int[] {6, 5, 4, 3, 2, 1}
	};

	/// <summary>
	/// Ten entries, all in pack 0, with level numbers 0 through 9 in order. Each Hashtable uses the
	/// string keys "LevelPack" and "LevelNumber", which must be spelled exactly on lookup, and
	/// holds its ints boxed as objects.
	/// </summary>
	public static  Hashtable[] tutorLevelsList = {
		new Hashtable{{"LevelPack",0},{"LevelNumber",0}},
		new Hashtable{{"LevelPack",0},{"LevelNumber",1}},
		new Hashtable{{"LevelPack",0},{"LevelNumber",2}},
		new Hashtable{{"LevelPack",0},{"LevelNumber",3}},
		new Hashtable{{"LevelPack",0},{"LevelNumber",4}},
		new Hashtable{{"LevelPack",0},{"LevelNumber",5}},
		new Hashtable{{"LevelPack",0},{"LevelNumber",6}},
		new Hashtable{{"LevelPack",0},{"LevelNumber",7}},
		new Hashtable{{"LevelPack",0},{"LevelNumber",8}},
		new Hashtable{{"LevelPack",0},{"LevelNumber",9}}
	};

	/// <summary>
	/// For each entry there is one inner list per z layer, holding every point with that z: the
	/// first list is z = 0 and a second list, where present, is z = 1. Entries 0, 1, 4, 5 and 6
	/// have only layer 0. tutorPositions at the same index holds the same points split into more
	/// lists and reordered. For example, entry 4 here has eight z = 0 points in one list, while
	/// tutorPositions[4] has them as two lists of four.
	/// </summary>
	public static  List<List< SerializableVector3>>[] tutorPosList = 
	{
		new List<List<SerializableVector3>>
		{
			new List<SerializableVector3>() 
			{
				// Points sit two units apart on x, here a row of four at y = 7.
				new SerializableVector3(3, 7, 0), new SerializableVector3(5, 7, 0), new SerializableVector3(7, 7, 0), new SerializableVector3(9, 7, 0)
			},
		},
		new List<List<SerializableVector3>>
		{
			new List<SerializableVector3>() 
			{
				
				// A 2×2 square spanning x 5..7 and y 5..7.
				new SerializableVector3(5, 7, 0), new SerializableVector3(7, 7, 0), new SerializableVector3(5, 5, 0), new SerializableVector3(7, 5, 0)
			},
		},
		new List<List<SerializableVector3>>
		{
			new List<SerializableVector3>() 
			{
				// The layer 1 list below reuses these four x, y positions and differs only in z.
				new SerializableVector3(5, 5, 0), new SerializableVector3(5, 7, 0), new SerializableVector3(7, 5, 0), new SerializableVector3(7, 7, 0)
			},
			new List<SerializableVector3>() 
			{
				new SerializableVector3(5, 5, 1), new SerializableVector3(5, 7, 1), new SerializableVector3(7, 5, 1), new SerializableVector3(7, 7, 1)
			},
		},
		new List<List<SerializableVector3>>
		{
			new List<SerializableVector3>() 
			{
				// A diamond of four around (6, 6) plus its centre; layer 1 then places a square on
				// the diagonals between them.
				new SerializableVector3(6, 4, 0), new SerializableVector3(4, 6, 0), new SerializableVector3(6, 8, 0), new SerializableVector3(8, 6, 0), new SerializableVector3(6, 6, 0)
			},
			new List<SerializableVector3>() 
			{
				new SerializableVector3(5, 7, 1), new SerializableVector3(7, 7, 1), new SerializableVector3(7, 5, 1), new SerializableVector3(5, 5, 1)
			},
		},
		new List<List< SerializableVector3>>
		{
			new List<SerializableVector3>() 
			{
				// Two rows of four, at y = 7 and y = 5.
				new SerializableVector3(3, 7, 0), new SerializableVector3(5, 7, 0), new SerializableVector3(7, 7, 0), new SerializableVector3(9, 7, 0),
				new SerializableVector3(3, 5, 0), new SerializableVector3(5, 5, 0), new SerializableVector3(7, 5, 0), new SerializableVector3(9, 5, 0)
			},
		},
		new List<List< SerializableVector3>>
		{
			new List<SerializableVector3>() 
			{
				// Same eight points as the previous entry; tutorPositions splits the two entries
				// differently.
				new SerializableVector3(3, 7, 0), new SerializableVector3(5, 7, 0), new SerializableVector3(7, 7, 0), new SerializableVector3(9, 7, 0),
				new SerializableVector3(3, 5, 0), new SerializableVector3(5, 5, 0), new SerializableVector3(7, 5, 0), new SerializableVector3(9, 5, 0)

			},
		},
		new List<List< SerializableVector3>>
		{
			new List<SerializableVector3>() 
			{
				// A full 3×3 grid with x and y each taking 4, 6 and 8.
				new SerializableVector3(4, 4, 0), new SerializableVector3(4, 6, 0), new SerializableVector3(4, 8, 0), new SerializableVector3(6, 4, 0), new SerializableVector3(6, 6, 0), 
				new SerializableVector3(6, 8, 0), new SerializableVector3(8, 4, 0), new SerializableVector3(8, 6, 0), new SerializableVector3(8, 8, 0)

			},
		},
		new List<List< SerializableVector3>>
		{
			new List<SerializableVector3>() 
			{
				// Six layer 0 points in two rows; the three layer 1 points sit at y = 6, midway
				// between those rows.
				new SerializableVector3(4, 5, 0), new SerializableVector3(4, 7, 0), new SerializableVector3(6, 5, 0), new SerializableVector3(6, 7, 0), new SerializableVector3(8, 5, 0), new SerializableVector3(8, 7, 0),
			},
			new List<SerializableVector3>() 
			{
				new SerializableVector3(4, 6, 1), new SerializableVector3(6, 6, 1), new SerializableVector3(8, 6, 1)
			},
		},
		new List<List< SerializableVector3>>
		{
			new List<SerializableVector3>() 
			{
				// Same six layer 0 points as the previous entry, with a layer 1 square at x and y
				// of 5 and 7.
				new SerializableVector3(4, 5, 0), new SerializableVector3(4, 7, 0), new SerializableVector3(6, 5, 0), new SerializableVector3(6, 7, 0), new SerializableVector3(8, 5, 0), new SerializableVector3(8, 7, 0),
			},
			new List<SerializableVector3>() 
			{
				new SerializableVector3(5, 5, 1), new SerializableVector3(5, 7, 1), new SerializableVector3(7, 7, 1), new SerializableVector3(7, 5, 1)
			},
		},
		new List<List< SerializableVector3>>
		{
			new List<SerializableVector3>() 
			{
				// A diamond of four around (6, 6) without its centre, repeated exactly on layer 1.
				new SerializableVector3(4, 6, 0), new SerializableVector3(6, 8, 0), new SerializableVector3(8, 6, 0), new SerializableVector3(6, 4, 0)
			},
			new List<SerializableVector3>() 
			{
				new SerializableVector3(4, 6, 1), new SerializableVector3(6, 8, 1), new SerializableVector3(8, 6, 1), new SerializableVector3(6, 4, 1)
			},
		},
	};

	/// <summary>
	/// Holds, index by index, the same points as tutorPosList, regrouped so that each inner list
	/// pairs with the list at the same position in tutorColors. Every inner list keeps a single z
	/// value. Point order differs from tutorPosList. Because tutorColors matches these lists
	/// element for element, reordering points here without reordering the colors breaks that
	/// pairing.
	/// </summary>
	public static List<List< SerializableVector3>>[] tutorPositions = 
	{
		new List<List<SerializableVector3>>
		{
			new List<SerializableVector3>() 
			{
				new SerializableVector3(3, 7, 0), new SerializableVector3(5, 7, 0), new SerializableVector3(7, 7, 0), new SerializableVector3(9, 7, 0)
			},
		},
		new List<List<SerializableVector3>>
		{
			new List<SerializableVector3>() 
			{
				new SerializableVector3(5, 7, 0), new SerializableVector3(7, 7, 0), new SerializableVector3(7, 5, 0), new SerializableVector3(5, 5, 0)
			},
		},
		new List<List<SerializableVector3>>
		{
			new List<SerializableVector3>() 
			{
				new SerializableVector3(5, 5, 0), new SerializableVector3(7, 7, 0), new SerializableVector3(5, 7, 0), new SerializableVector3(7, 5, 0)
			},
			new List<SerializableVector3>() 
			{
				new SerializableVector3(7, 5, 1), new SerializableVector3(5, 5, 1), new SerializableVector3(5, 7, 1), new SerializableVector3(7, 7, 1)
			},
		},
		new List<List< SerializableVector3>>
		{
			new List<SerializableVector3>() 
			{
				new SerializableVector3(6, 4, 0), new SerializableVector3(4, 6, 0), new SerializableVector3(6, 8, 0), new SerializableVector3(8, 6, 0), new SerializableVector3(6, 6, 0)
			},
			new List<SerializableVector3>() 
			{
				new SerializableVector3(5, 7, 1), new SerializableVector3(7, 7, 1), new SerializableVector3(7, 5, 1), new SerializableVector3(5, 5, 1)
			},
		},
		new List<List< SerializableVector3>>
		{
			new List<SerializableVector3>() 
			{
				// The eight layer 0 points split into the bottom row from right to left, then the
				// top row from left to right.
				new SerializableVector3(9, 5, 0), new SerializableVector3(7, 5, 0), new SerializableVector3(5, 5, 0), new SerializableVector3(3, 5, 0)
			},
			new List<SerializableVector3>() 
			{
				new SerializableVector3(3, 7, 0), new SerializableVector3(5, 7, 0), new SerializableVector3(7, 7, 0), new SerializableVector3(9, 7, 0)
			},
		},
		new List<List< SerializableVector3>>
		{
			new List<SerializableVector3>() 
			{
				// Two squares of four, the right square first, then the left.
				new SerializableVector3(9, 7, 0), new SerializableVector3(7, 7, 0), new SerializableVector3(7, 5, 0), new SerializableVector3(9, 5, 0)
			},
			new List<SerializableVector3>() 
			{
				new SerializableVector3(3, 5, 0), new SerializableVector3(3, 7, 0), new SerializableVector3(5, 7, 0), new SerializableVector3(5, 5, 0)
			},
		},
		new List<List< SerializableVector3>>
		{
			new List<SerializableVector3>() 
			{
				// The 3×3 grid of tutorPosList[6] split into an L of five along the left and top
				// edges, then a square of four.
				new SerializableVector3(4, 4, 0), new SerializableVector3(4, 6, 0), new SerializableVector3(4, 8, 0), new SerializableVector3(6, 8, 0), new SerializableVector3(8, 8, 0)
			},
			new List<SerializableVector3>() 
			{
				new SerializableVector3(6, 6, 0), new SerializableVector3(8, 6, 0), new SerializableVector3(8, 4, 0), new SerializableVector3(6, 4, 0)
			},
		},
		new List<List< SerializableVector3>>
		{
			new List<SerializableVector3>() 
			{
				// The two rows of three become separate lists, and with layer 1 this gives three
				// lists, matched by three color lists.
				new SerializableVector3(8, 5, 0), new SerializableVector3(6, 5, 0), new SerializableVector3(4, 5, 0)
			},
			new List<SerializableVector3>() 
			{
				new SerializableVector3(4, 7, 0), new SerializableVector3(6, 7, 0), new SerializableVector3(8, 7, 0)
			},
			new List<SerializableVector3>() 
			{
				new SerializableVector3(4, 6, 1), new SerializableVector3(6, 6, 1), new SerializableVector3(8, 6, 1)
			},
		},
		new List<List< SerializableVector3>>
		{
			new List<SerializableVector3>() 
			{
				// Same six layer 0 points as the previous entry, split in a zigzag: (4,5), (6,7),
				// (8,5) and its mirror.
				new SerializableVector3(4, 5, 0), new SerializableVector3(6, 7, 0), new SerializableVector3(8, 5, 0),
			},
			new List<SerializableVector3>() 
			{
				new SerializableVector3(4, 7, 0), new SerializableVector3(6, 5, 0), new SerializableVector3(8, 7, 0)
			},
			new List<SerializableVector3>() 
			{
				new SerializableVector3(7, 5, 1), new SerializableVector3(5, 7, 1), new SerializableVector3(5, 5, 1), new SerializableVector3(7, 7, 1)
			},
		},
		new List<List< SerializableVector3>>
		{
			new List<SerializableVector3>() 
			{
				new SerializableVector3(4, 6, 0), new SerializableVector3(6, 8, 0), new SerializableVector3(8, 6, 0), new SerializableVector3(6, 4, 0)
			},
			new List<SerializableVector3>() 
			{
				new SerializableVector3(6, 8, 1), new SerializableVector3(8, 6, 1), new SerializableVector3(6, 4, 1), new SerializableVector3(4, 6, 1)
			},
		},
	};

	/// <summary>
	/// Each color list is exactly as long as the position list at the same indices in
	/// tutorPositions, and the outer counts match too: one list for entries 0 and 1, three for
	/// entries 7 and 8, two otherwise. Only Stone, Green, Pink and Blue appear, and most slots are
	/// Stone.
	/// </summary>
	public static  List< List<WWConstants.BoneColor> > [] tutorColors = 
	{
		new List< List<WWConstants.BoneColor> >
		{
			new List<WWConstants.BoneColor>() 
			{WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone}
		},
		new List< List<WWConstants.BoneColor> >
		{
			new List<WWConstants.BoneColor>() 
			{WWConstants.BoneColor.Green, WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone}
		},
		new List< List<WWConstants.BoneColor> >
		{
			new List<WWConstants.BoneColor>() 
			{
				WWConstants.BoneColor.Green, WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone
			},
			new List<WWConstants.BoneColor>() 
			{
				WWConstants.BoneColor.Pink, WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone
			}
		},
		new List< List<WWConstants.BoneColor> >
		{
			new List<WWConstants.BoneColor>() 
			{
				WWConstants.BoneColor.Blue, WWConstants.BoneColor.Stone, WWConstants.BoneColor.Pink, WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone
			},
			new List<WWConstants.BoneColor>() 
			{
				WWConstants.BoneColor.Green, WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone
			}
		},
		new List< List<WWConstants.BoneColor> >
		{
			new List<WWConstants.BoneColor>() 
			{
				WWConstants.BoneColor.Green, WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone
			},
			new List<WWConstants.BoneColor>() 
			{
				WWConstants.BoneColor.Stone, WWConstants.BoneColor.Pink, WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone
			}
		},
		new List< List<WWConstants.BoneColor> >
		{
			new List<WWConstants.BoneColor>() 
			{
				WWConstants.BoneColor.Stone, WWConstants.BoneColor.Blue, WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone
			},
			new List<WWConstants.BoneColor>() 
			{
				WWConstants.BoneColor.Green, WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone
			}
		},
		new List< List<WWConstants.BoneColor> >
		{
			new List<WWConstants.BoneColor>() 
			{
				// All five are Stone, matching the five-point L in tutorPositions[6].
				WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone
			},
			new List<WWConstants.BoneColor>() 
			{
				WWConstants.BoneColor.Pink, WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone
			}
		},
		new List< List<WWConstants.BoneColor> >
		{
			new List<WWConstants.BoneColor>() 
			{
				// Three lists of three, matching the three lists of three points in
				// tutorPositions[7].
				WWConstants.BoneColor.Stone, WWConstants.BoneColor.Green, WWConstants.BoneColor.Stone
			},
			new List<WWConstants.BoneColor>() 
			{
				WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone
			},
			new List<WWConstants.BoneColor>() 
			{
				WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone
			}
		},
		new List< List<WWConstants.BoneColor> >
		{
			new List<WWConstants.BoneColor>() 
			{
				// The last list has four colors because the layer 1 list in tutorPositions[8] has
				// four points.
				WWConstants.BoneColor.Stone, WWConstants.BoneColor.Blue, WWConstants.BoneColor.Stone
			},
			new List<WWConstants.BoneColor>() 
			{
				WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone
			},
			new List<WWConstants.BoneColor>() 
			{
				WWConstants.BoneColor.Green, WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone
			}
		},
		new List< List<WWConstants.BoneColor> >
		{
			new List<WWConstants.BoneColor>() 
			{
				WWConstants.BoneColor.Pink, WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone
			},
			new List<WWConstants.BoneColor>() 
			{
				WWConstants.BoneColor.Green, WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone, WWConstants.BoneColor.Stone
			}
		},
	};

    /// <summary>
    /// Entry i holds one count per z layer: the number of tutorPositions[i] lists at that layer.
    /// Example: tutorPositions[7] has two lists at z = 0 and one at z = 1, giving {2, 1}. The
    /// counts of each entry add up to tutorPositions[i].Count.
    /// </summary>
    public static List<int>[] tutorWordsOnFloor = 
    {
        new List<int>{1},
        new List<int>{1},
        new List<int>{1, 1}, 
        new List<int>{1, 1},
        new List<int>{2},  
        new List<int>{2},  
        new List<int>{2}, 
        new List<int>{2, 1}, 
        new List<int>{2, 1}, 
        new List<int>{1, 1}   
    };
}
