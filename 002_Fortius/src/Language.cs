/*
 * Reads a per-language XML file of screen texts into one static table that all callers share. Each
 * key is the screen name followed by the path of counters inside that screen. Both load overloads
 * walk the file with a forward-only reader, keeping a stack of open element names plus counters
 * for buttons, screen infos, selects and dialog lines. A counter advances when its element closes,
 * so text inside an element uses that element's own index. get_text and contains answer lookups
 * afterwards, so one of the load methods must run first.
 */
using System;
using System.Xml;
using System.Collections;

using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;

namespace Fortius
{
	public class Language
	{
		/// <summary>
		/// Replaced by a new table on every load, so the last loaded language wins. It stays null
		/// until the first load, so get_text or contains called before that throws
		/// NullReferenceException.
		/// </summary>
		protected static Hashtable my_strings;

		public Language()
		{}

		//fast, no error checking
		public void load()
		{
			// The path is relative to the working directory and built from the language in the
			// core system options; a language of en gives fortius\languages\en.xml.
			string filename = "fortius\\languages\\" + core.CoreSettings.instance().my_system_options.my_language +".xml";
			System.Diagnostics.Trace.WriteLine("<<reading " + filename);
			System.Diagnostics.Trace.Flush();
			System.Diagnostics.Trace.Flush();

			Stack my_hierarchy = new Stack();
			XmlTextReader reader = null;
			my_strings = new Hashtable();

			try
			{
				string screen_name = "";
				int button_count = 0;
				int info_count = 0;
				int select_count = 0;
				int dialog_count = 0;
				reader = new XmlTextReader(filename);
				// With no resolver, the reader does not fetch external DTDs or entities the file
				// may reference.
				reader.XmlResolver = null;
				while (reader.Read())
				{
					switch (reader.NodeType)
					{
						case XmlNodeType.Element: // The node is an Element.
							// The stack mirrors the open elements: Peek gives the innermost one,
							// and the EndElement branch pops it again.
							my_hierarchy.Push(reader.Name);
							switch ((string)my_hierarchy.Peek())
							{
								case "scherm":
									// The screen name is the value of the first attribute of the
									// scherm element. The counters restart so that each screen's
									// keys begin at index 0.
									reader.MoveToNextAttribute();
									screen_name = reader.Value;
									button_count = 0;
									info_count = 0;
									dialog_count = 0;
									break;
								case "knop":
									// Select numbering restarts inside every button.
									select_count = 0;
									break;
							}
							break;
						case XmlNodeType.Text:
							switch ((string)my_hierarchy.Peek())
							{
								case "naam":
									// Keys come from the current counters: in screen
									// 3dinstellingen, the sixth button (button_count 5) with its
									// first select gives 3dinstellingen.knop.5.select.0.
									// Hashtable.Add throws on a repeated key, which the catch
									// below traces and rethrows.
									my_strings.Add(screen_name + ".naam", reader.Value);
									break;
								case "knop":
									my_strings.Add(screen_name + ".knop." + button_count, reader.Value);
									break;
								case "tekst":
									// tekst shares the key of direct button text, so a button
									// carrying both would hit a duplicate key.
									my_strings.Add(screen_name + ".knop." + button_count, reader.Value);
									break;
								case "select":
									my_strings.Add(screen_name + ".knop." + button_count + ".select." + select_count, reader.Value);
									break;
								case "info":
									// Contains searches the whole stack, so an info anywhere below
									// a button is stored as that button's info and leaves
									// info_count alone.
									if (my_hierarchy.Contains("knop"))
										my_strings.Add(screen_name + ".knop." + button_count + ".info", reader.Value);
									else
										my_strings.Add(screen_name + ".info." + info_count, reader.Value);
									break;
								case "dialoog":
									my_strings.Add(screen_name + ".dialoog." + dialog_count, reader.Value);
									break;
							};
							break;
						case XmlNodeType.EndElement:
							// Counters advance only when an element closes, so the next sibling
							// gets the next index.
							switch ((string)my_hierarchy.Pop())
							{
								case "knop":
									button_count++;
									break;
								case "info":
									// Only screen-level infos are counted, matching the Text
									// branch.
									if (!my_hierarchy.Contains("knop"))
										info_count++;
									break;
								case "select":
									select_count++;
									break;
								case "dialoog":
									dialog_count++;
									break;
							};
							break;
					}

				}
			}
			catch(Exception e)
			{
				// Any failure, such as a missing file or a duplicate key, is traced and passed on.
				// The table keeps whatever entries were added before the failure.
				System.Diagnostics.Trace.WriteLine(e.ToString());
				System.Diagnostics.Trace.Flush();
				throw e;
			}
		}

		//fast, no error checking
		public void load(string language)
		{
			// Parses exactly as the parameterless load does, but the language is passed in and the
			// path starts under fitness\.
			string filename = "fitness\\fortius\\languages\\" + language +".xml";
			System.Diagnostics.Trace.WriteLine(">>reading " + filename);
			System.Diagnostics.Trace.Flush();
			System.Diagnostics.Trace.Flush();

			Stack my_hierarchy = new Stack();
			XmlTextReader reader = null;
			my_strings = new Hashtable();


			try
			{
				string screen_name = "";
				int button_count = 0;
				int info_count = 0;
				int select_count = 0;
				int dialog_count = 0;
				reader = new XmlTextReader(filename);
				reader.XmlResolver = null;
				while (reader.Read())
				{
					switch (reader.NodeType)
					{
						case XmlNodeType.Element: // The node is an Element.
							my_hierarchy.Push(reader.Name);
							switch ((string)my_hierarchy.Peek())
							{
								case "scherm":
									reader.MoveToNextAttribute();
									screen_name = reader.Value;
									button_count = 0;
									info_count = 0;
									dialog_count = 0;
									break;
								case "knop":
									select_count = 0;
									break;
							}
							break;
						case XmlNodeType.Text:
							switch ((string)my_hierarchy.Peek())
							{
								case "naam":
									my_strings.Add(screen_name + ".naam", reader.Value);
									break;
								case "knop":
									my_strings.Add(screen_name + ".knop." + button_count, reader.Value);
									break;
								case "tekst":
									my_strings.Add(screen_name + ".knop." + button_count, reader.Value);
									break;
								case "select":
									my_strings.Add(screen_name + ".knop." + button_count + ".select." + select_count, reader.Value);
									break;
								case "info":
									if (my_hierarchy.Contains("knop"))
										my_strings.Add(screen_name + ".knop." + button_count + ".info", reader.Value);
									else
										my_strings.Add(screen_name + ".info." + info_count, reader.Value);
									break;
								case "dialoog":
									my_strings.Add(screen_name + ".dialoog." + dialog_count, reader.Value);
									break;
							};
							break;
						case XmlNodeType.EndElement:
							switch ((string)my_hierarchy.Pop())
							{
								case "knop":
									button_count++;
									break;
								case "info":
									if (!my_hierarchy.Contains("knop"))
										info_count++;
									break;
								case "select":
									select_count++;
									break;
								case "dialoog":
									dialog_count++;
									break;
							};
							break;
					}

				}
			}
			catch(Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e.ToString());
				System.Diagnostics.Trace.Flush();
				throw e;
			}
		}


		public static string get_text(string id)
		{
			// An unknown id returns null, because Hashtable yields null for missing keys.
			return (string)my_strings[id];
		}

		public static bool contains(string id)
		{
			return my_strings.Contains(id);
		}
	}
}
