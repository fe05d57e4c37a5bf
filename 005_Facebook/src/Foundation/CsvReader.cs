using System;
using System.Collections.Generic;

namespace Foundation
{
	/// <summary>
	/// Splits CSV text into rows of fields. A ',' ends a field and a '\n' ends a row. Inside double
	/// quotes, commas and newlines stay part of the field.
	/// </summary>
	public static class CsvReader
	{
		public static List<string[]> ReadCSV(string text)
		{
			// the list holding all the parsed lines of the csv
			var csvLines = new List<string[]>();

			// Empty text gives an empty list. Each pass resumes where the previous row's '\n' left
			// off.
			var i = 0;
			while (i < text.Length)
			{
				//let the parsing of a line bring us its end position
				//in order to continue with the next line from there
				var newCsvLine = ParseCSVline(text, ref i);
				if (newCsvLine == null)
					break;
				csvLines.Add(newCsvLine);
			}
			return csvLines;
		}

		private static string[] ParseCSVline(string line, ref int iStart)
		{
			// the list holding the tokens of one line
			var csvTokensOfOneLine = new List<string>();
			var lineLength = line.Length;

			//the current token iWordStart..iStart will be extracted,
			//once a separation character is encountered
			var iWordStart = iStart;

			//a flag that gets set for quote delimited token
			var inQuote = false;

			while (iStart < lineLength)
			{
				//current character
				var currentChar = line[iStart];

				// In quoted mode only a '"' is examined. Every other character, including ',' and
				// '\n', stays in the token.
				if (inQuote)
				{
					//end of i-th quote delimited token
					if (currentChar == '"')
					{
						//end of file -> last Token
						if (iStart + 1 >= lineLength)
							inQuote = false;
						//double quote -> incorporate quote into token
						else if (line[iStart + 1] == '\"')
						{
							// Three quotes in a row leave quoted mode, and all three characters
							// are skipped.
							if (iStart + 2 < lineLength && line[iStart + 2] == '"')
							{
								// if we are on the last double quote, we want
								// to end the quote, ie continue on regular mode
								inQuote = false;
								iStart += 2;
							}
							else
							{
								//first quote is ignored simultaneously by this line
								//at the expense of a weird look
								iStart++;
							}
						}
						else inQuote = false;
					}
					//else: nothing special, inQuote-char was just a normal char
				}
				else
				{
					//end of i-th excel token detected
					if (currentChar == '\n' || currentChar == ',')
					{
						// The token spans from iWordStart up to the separator, with the separator
						// itself excluded.
						AddCSVtoken(ref csvTokensOfOneLine, ref line, iStart, ref iWordStart);
						//in case of a '\n' we end prematurely
						//a csv-line and need to remember this 
						//position for parsing the next line
						if (currentChar == '\n')
						{
							// This steps past '\n' so the caller resumes at the first character of
							// the next row. The break skips the loop's own increment.
							iStart++;
							break;
						}
					}
					//begin of i+1-th excel token detected
					else if (currentChar == '\"')
					{
						inQuote = true;
					}
				}
				// next char in the line
				iStart++;
			}

			//add the last token in case it hasn't been added already
			if (iStart > iWordStart)
				AddCSVtoken(ref csvTokensOfOneLine, ref line, iStart, ref iWordStart);

			return csvTokensOfOneLine.ToArray();
		}

		/** Extracts the substring from line over the range iWordStart..iEnd*/

		private static void AddCSVtoken(ref List<string> list, ref string line, int iEnd, ref int iWordStart)
		{
			// iEnd is exclusive. For iWordStart 4 and iEnd 7, the token holds characters 4 to 6.
			var length = iEnd - iWordStart;
			var token = line.Substring(iWordStart, length);
			//prepare for next token
			iWordStart = iEnd + 1;

			// Quotes are stripped only when the token both starts and ends with a quote. A
			// one-character token is kept as is.
			if (token.Length > 1
				&& (token[0] == '"')
				&& (token[token.Length - 1] == '"'))

			{
				//token without the bounding double-quotes
				token = token.Substring(1, token.Length - 2);
			}

			// Doubled quotes collapse after the outer quotes are stripped. For example, "a""b"
			// becomes a""b and then a"b, and "" becomes empty.
			token = token.Replace(@"""""", @"""");

			// add current data token
			list.Add(token);
		}
	}
}
