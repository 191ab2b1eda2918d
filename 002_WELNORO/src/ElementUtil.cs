/*
 * Classifies, compares and converts ELEMENT values, and picks random elements and display colors
 * for them. The range checks compare enum values with <= and <, so they depend on the enum's
 * declared order; reordering ELEMENT changes their results. IsWeak, Match and Inverse share one
 * set of winning pairs, and StrongInverse gives the reverse.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ElementUtil
{
	public static bool IsNormal(this ELEMENT elem)
	{
		if ((ELEMENT.WHITE<=elem && elem<=ELEMENT.LIFE))	return true;
		return	false;
	}

	public static bool IsGem(this ELEMENT elem)
	{
		if ((ELEMENT.WHITE<=elem && elem<=ELEMENT.LOCK))	return true;
		return	false;
	}

	public static bool IsDust(this ELEMENT elem)
	{
		if (elem==ELEMENT.PURPLE)	return true;
		return	false;
	}

	public static bool IsMulti(this ELEMENT elem)
	{
		if (elem==ELEMENT.MULTI)	return true;
		return	false;
	}

	public static bool IsEnemySp(ELEMENT elem)
	{
		// True for ENEMY_SP and every value declared after it, unlike IsWitchBreathe, which
		// accepts only ENEMY_SP itself.
		if (ELEMENT.ENEMY_SP<=elem)	return	true;
		return	false;
	}

	public static bool IsWitchBreathe(this ELEMENT elem)
	{
		if (elem==ELEMENT.ENEMY_SP)	return true;
		return	false;
	}

	public static bool IsMeteo(this ELEMENT elem)
	{
		if (elem==ELEMENT.E_METEO)	return	true;
		return	false;
	}
	
	public static bool IsHeavy(ELEMENT elem)
	{
		if (elem==ELEMENT.E_HEAVY)	return	true;
		return	false;
	}

	public static bool IsNone(ELEMENT elem)
	{
		if (elem==ELEMENT.NONE)	return true;
		return	false;
	}

	public static bool IsLessMulti(ELEMENT elem)
	{
		if (ELEMENT.WHITE<=elem && elem<=ELEMENT.MULTI)	return	true;
		return	false;
	}

	public static bool IsLessThanPurple(ELEMENT elem)
	{
		// PURPLE is excluded here; the Sub variant below has the same range with PURPLE included.
		if (ELEMENT.WHITE<=elem && elem<ELEMENT.PURPLE)	return	true;
		return	false;
	}

	public static bool IsLessThanPurpleSub(ELEMENT elem)
	{
		if (ELEMENT.WHITE<=elem && elem<=ELEMENT.PURPLE)	return	true;
		return	false;
	}

	public static bool	Equal(ELEMENT elemS, ELEMENT elemT)
	{
		// MULTI stands in for any element in the WHITE..LIFE range and is checked in both argument
		// orders; two MULTI values match only through the equality check.
		if (elemS==ELEMENT.MULTI && IsNormal(elemT))	return	true;
		if (elemT==ELEMENT.MULTI && IsNormal(elemS))	return	true;
		if (elemS==elemT)	return	true;
		return	false;
	}

	public static bool IsWeak(ELEMENT source, ELEMENT dist)
	{
		// True in the same pairs that Match scores positive: RED over GREEN, GREEN over BLUE, BLUE
		// over RED, and WHITE and PURPLE over each other.
		switch (source)
		{
		case ELEMENT.RED:		return (dist == ELEMENT.GREEN);
		case ELEMENT.GREEN:		return (dist == ELEMENT.BLUE);
		case ELEMENT.BLUE:		return (dist == ELEMENT.RED);
		case ELEMENT.WHITE:		return (dist == ELEMENT.PURPLE);
		case ELEMENT.PURPLE:	return (dist == ELEMENT.WHITE);
		}
		return (false);
	}

	public static int Match(ELEMENT elemS, ELEMENT elemT)
	{
		// Scores 1 when elemS wins the red-green-blue cycle, -1 when it loses, 2 for WHITE against
		// PURPLE in either order, and 0 otherwise; for example Match(RED, BLUE) is -1 and
		// Match(BLUE, RED) is 1.
		if (elemS==ELEMENT.RED)
		{
			if (elemT==ELEMENT.GREEN)	return	1;
			if (elemT==ELEMENT.BLUE)	return	-1;
			return	0;
		}
		if (elemS==ELEMENT.GREEN)
		{
			if (elemT==ELEMENT.BLUE)	return	1;
			if (elemT==ELEMENT.RED)		return	-1;
			return	0;
		}
		if (elemS==ELEMENT.BLUE)
		{
			if (elemT==ELEMENT.RED)		return	1;
			if (elemT==ELEMENT.GREEN)	return	-1;
			return	0;
		}
		if (elemS==ELEMENT.WHITE)
		{
			if (elemT==ELEMENT.PURPLE)	return	2;
			return	0;
		}
		if (elemS==ELEMENT.PURPLE)
		{
			if (elemT==ELEMENT.WHITE)	return	2;
			return	0;
		}
		return	0;
	}

	public static int ToIndex(ELEMENT elem)
	{
		return	((int)elem);
	}

	public static ELEMENT element(int index)
	{
		return ((ELEMENT)index);
	}

	public static ELEMENT Element(int index)
	{
		return element(index);
	}

	public static List<ELEMENT>	elements(string name)
	{
		var	list	= new List<ELEMENT>();
		int length = name.Length;
		// Each recognized capital letter adds one element in order and other characters are
		// skipped, so "RGx" gives RED, GREEN.
		for( int i = 0; i < length; ++i )
		{
			char c = name[i];
			switch (c)
			{
			case 'R':	list.Add(ELEMENT.RED);		break;
			case 'G':	list.Add(ELEMENT.GREEN);	break;
			case 'B':	list.Add(ELEMENT.BLUE);		break;
			case 'W':	list.Add(ELEMENT.WHITE);	break;
			case 'P':	list.Add(ELEMENT.PURPLE);	break;
			case 'L':	list.Add(ELEMENT.LIFE);		break;
			case 'M':	list.Add(ELEMENT.MULTI);	break;
			case 'F':	list.Add(ELEMENT.ENEMY_SP);	break;
			case 'H':	list.Add(ELEMENT.E_HEAVY);	break;
			}
		}
		// When no letter matched, the whole string is parsed as a word, so "fire" gives ENEMY_SP
		// and an unknown word gives NONE; the list therefore always has at least one entry.
		if (list.Count<=0)	list.Add(element(name));
		return	list;
	}

	public static ELEMENT element(string name)
	{
		switch (name)
		{
		case "white":	return ELEMENT.WHITE;
		case "red":		return ELEMENT.RED;
		case "blue":	return ELEMENT.BLUE;
		case "green":	return ELEMENT.GREEN;
		case "purple":	return ELEMENT.PURPLE;
		case "life":	return ELEMENT.LIFE;
		case "multi":	return ELEMENT.MULTI;
		case "any":		return ELEMENT.ANY;
		case "gem":		return ELEMENT.GEM;
		case "lock":	return ELEMENT.LOCK;
		case "none":	return ELEMENT.NONE;
		case "fire":	return ELEMENT.ENEMY_SP;
		case "heavy":	return ELEMENT.E_HEAVY;
		}
		return ELEMENT.NONE;
	}

	public static	ELEMENT Element(string name)
	{
		return	element(name);
	}

	public static ELEMENT SuffixToElement(string name)
	{
		switch (name)
		{
		case "w":	return ELEMENT.WHITE;
		case "r":	return ELEMENT.RED;
		case "b":	return ELEMENT.BLUE;
		case "g":	return ELEMENT.GREEN;
		case "p":	return ELEMENT.PURPLE;
		case "l":	return ELEMENT.LIFE;
		case "m":	return ELEMENT.MULTI;
		}
		// Unknown suffixes map to ANY, whereas unknown words in element(string) map to NONE.
		return ELEMENT.ANY;
	}

	public static string Suffix(this ELEMENT elem)
	{
		// Only the five colors have suffixes, and every other value formats as "x", including LIFE
		// and MULTI, which SuffixToElement accepts. SUFFIX upper-cases the result, so RED gives
		// "R".
		switch (elem)
		{
		case ELEMENT.WHITE:		return "w";
		case ELEMENT.RED:		return "r";
		case ELEMENT.BLUE:		return "b";
		case ELEMENT.GREEN:		return "g";
		case ELEMENT.PURPLE:	return "p";
		}
		return "x";
	}

	public static string SUFFIX(ELEMENT elem)
	{
		return	Suffix(elem).ToUpper();
	}

	public static bool Contain(this List<ELEMENT> elements, ELEMENT element)
	{
		foreach(ELEMENT elem in elements)
		{
			// An ANY entry matches every element; an empty list returns false.
			if (elem==element || elem==ELEMENT.ANY)	return	true;
		}
		return	false;
	}

	public static ELEMENT Inverse(ELEMENT elem)
	{
		// Maps each color to the one it beats, matching IsWeak, while StrongInverse maps it to the
		// one that beats it; for example RED gives GREEN here and BLUE there. Other values come
		// back unchanged.
		switch (elem)
		{
		case ELEMENT.PURPLE:	return ELEMENT.WHITE;
		case ELEMENT.WHITE:		return ELEMENT.PURPLE;
		case ELEMENT.RED:		return ELEMENT.GREEN;
		case ELEMENT.BLUE:		return ELEMENT.RED;
		case ELEMENT.GREEN:		return ELEMENT.BLUE;
		}
		return elem;
	}

	public static ELEMENT StrongInverse(ELEMENT elem)
	{
		switch (elem)
		{
		case ELEMENT.PURPLE:	return ELEMENT.WHITE;
		case ELEMENT.WHITE:		return ELEMENT.PURPLE;
		case ELEMENT.RED:		return ELEMENT.BLUE;
		case ELEMENT.BLUE:		return ELEMENT.GREEN;
		case ELEMENT.GREEN:		return ELEMENT.RED;
		}
		return elem;
	}
	
	// ランダム
	public static ELEMENT GetRandom()
	{
		// Unity's integer Range excludes its upper bound, so this casts a value from 0 to 3.
		return	(ELEMENT)UnityEngine.Random.Range(0,4);
	}

	// 指定属性内でのランダム
	// 引数に絶対に選ばれない属性を指定できる
	public static ELEMENT GetRandomRange(List<ELEMENT> elems, ELEMENT block_elem = ELEMENT.NONE)
	{
		List<int> new_elems = new List<int>();
		if(elems.Count > 0)
		{
			int count = elems.Count;
			for( int i = 0; i < count; ++i )
			{
				new_elems.Add((int)elems[i]);
			}

			// Each position i swaps with a random position from 0 to i inclusive.
			for( int i = elems.Count - 1; i > 0; i-- )
			{
				int j              = UnityEngine.Random.Range(0, i + 1);
				int temp           = new_elems[i];
				new_elems[i]       = new_elems[j];
				new_elems[j]       = temp;
			}

			// With no block element the first shuffled entry is returned; otherwise the first
			// entry that differs from block_elem. An empty list, or one whose entries all equal
			// block_elem, falls through to the fallback below.
			if( IsNone(block_elem) ) return(ELEMENT) new_elems[0];
			else
			{
				int count_len_1 = elems.Count;
				for( int i = 0; i < count_len_1; ++i)
				{
					if((int) block_elem != new_elems[i]) return(ELEMENT) new_elems[i];
				}
			}
		}
		// Falls back to a shuffled pool of the raw values 0 to 5, filtered against block_elem the
		// same way; for example, elems holding only RED with RED blocked ends up here.
		new_elems.Clear();
		for (int i = 0; i <= 5; i++)
		{
			new_elems.Add(i);
		}
		for( int i = 5; i > 0; i-- )
		{
			int j              = UnityEngine.Random.Range(0, i);
			int temp           = new_elems[i];
			new_elems[i]       = new_elems[j];
			new_elems[j]       = temp;
		}

		if( IsNone(block_elem) ) return(ELEMENT) new_elems[0];
		else
		{
			for (int i = 0; i <= 5; i++)
			{
				if( (int)block_elem != new_elems[i]) return(ELEMENT) new_elems[i];
			}
		}

		return block_elem;
	}

	public static Color GetElementColor(ELEMENT elem)
    {
        switch (elem)
        {
        // Player tints keep every channel at 0.5 or above, while GetEnemyElementColor uses fully
        // saturated channels; any other element gets white in both.
        case ELEMENT.PURPLE:	return new Color(1.0f, 0.5f, 1.0f);
        case ELEMENT.WHITE:		return new Color(0.8f, 0.8f, 0.8f);
        case ELEMENT.RED:		return new Color(1.0f, 0.5f, 0.5f);
        case ELEMENT.BLUE:		return new Color(0.5f, 1.0f, 1.0f);
        case ELEMENT.GREEN:		return new Color(0.5f, 1.0f, 0.5f);
        }
        return new Color(1.0f, 1.0f, 1.0f);
    }

	public static Color GetEnemyElementColor(ELEMENT elem)
	{
		switch (elem)
		{
		case ELEMENT.PURPLE:	return new Color(1.0f, 0.0f, 1.0f);
		case ELEMENT.WHITE:		return new Color(0.8f, 0.8f, 0.8f);
		case ELEMENT.RED:		return new Color(1.0f, 0.0f, 0.0f);
		case ELEMENT.BLUE:		return new Color(0.0f, 0.0f, 1.0f);
		case ELEMENT.GREEN:		return new Color(0.0f, 1.0f, 0.0f);
		}
		return new Color(1.0f, 1.0f, 1.0f);
	}
}
