/*
 * Holds a span between two positions. columns and lines move only end, and step then moves begin
 * up to end, so the next span starts where this one stopped. The + operators build new locations
 * rather than changing their operands. ToString prints begin, then end in full when its file name
 * is set and differs, otherwise only its line.column or column if those differ.
 */
namespace NorleNo.Common.Base
{
	public class location
	{
		public position begin;
		public position end;

		public location ()
		{
			begin = new position ();
			end = new position ();
		}

		public location (location copy)
		{
			begin = new position (copy.begin);
			end = new position (copy.end);
		}

		public void step ()
		{
			begin.copy (end);
		}

		public void columns (int count)
		{
			end += count;
		}

		public void columns ()
		{
			++end;
		}

		public void lines (int count)
		{
			end.lines (count);
		}

		public void lines ()
		{
			end.lines (1);
		}

		public static location operator + (location begin, location end)
		{
			return new location (begin) { end = new position (end.end) };
		}

		public static location operator + (location begin, int width)
		{
			location l = new location (begin);
			l.columns (width);
			return l;
		}

		public override string ToString ()
		{
			position end = this.end;
			string res = begin.ToString ();
			if (end.filename != null
					&& (begin.filename == null || begin.filename != end.filename))
			{
				res += "-" + end.ToString ();
			}
			else if (begin.line != end.line)
				res += "-" + end.line + "." + end.column;
			else if (begin.column != end.column)
				res += "-" + end.column;
			return res;
		}
	}
}
