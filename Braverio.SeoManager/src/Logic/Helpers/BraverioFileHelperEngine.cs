/*
 * Parses a comma-separated crawl-error export into CrawlErrorRow objects. The first line is a
 * header: if it names a URL, URLS or Address column (any case, trimmed), those positions pick each
 * later row's cells. Otherwise the first line is read as data too, and each row takes URL from its
 * first cell and URLS from its second.
 */
namespace Braverio.SeoManager.Logic.Helpers
{
	using System;
	using Braverio.SeoManager.modules.BraverioSeoUrl;
	using System.Text.RegularExpressions;
	using System.Collections.Generic;
	using System.IO;

	public class BraverioFileHelperEngine
    {
	    public List<CrawlErrorRow> ReadStream(StreamReader streamReader)
        {
			var rows = new List<CrawlErrorRow>();			
		    var urlInd = -1;
		    var urlsInd = -1;
		    var addInd = -1;		    
			var rawLine = streamReader.ReadLine();
            // Blank header cells are kept, so the indexes match the data cells; an empty stream
            // gives no headers and no rows.
            var headers = (rawLine ?? "").Split(',');
		    for (var i = 0; i < headers.Length; i++)
            {
				headers[i] = headers[i].Trim();
				if (headers[i].Equals("URL", StringComparison.InvariantCultureIgnoreCase))				
					urlInd = i;
				else if (headers[i].Equals("URLS", StringComparison.InvariantCultureIgnoreCase))
					urlsInd = i;
				else if (headers[i].Equals("Address", StringComparison.InvariantCultureIgnoreCase))
					addInd = i;
			}

			// Each match is one cell: a quoted cell yields its text without the quotes, so commas
			// inside it stay in one cell, and an empty cell gives an empty match, so "a,,b" gives
			// three matches and indexes stay aligned with the headers.
			var regex = new Regex("((?<=\")[^\"]*(?=\"(,|$)+)|(?<=,|^)[^,\"]*(?=,|$))");
		    if ((urlInd > -1 || urlsInd > -1) || (addInd > -1))
		    {
				while (rawLine != null)
				{
					// Reading at the top of the loop skips the header line; the final null read is
					// caught by the blank-line check, and the loop then ends.
					rawLine = streamReader.ReadLine();
					if (string.IsNullOrWhiteSpace(rawLine))
						continue;
					var cells = regex.Matches(rawLine);
					if (cells.Count <= 0)
						continue;
					var newRow = new CrawlErrorRow();
					if (urlInd > -1 && cells.Count > urlInd)
						newRow.URL = cells[urlInd].Groups[0].Value;
					// URLS comes from the URLS column when the header has one, else from the second
					// cell of a row with two or more cells.
					if (urlsInd > -1 && cells.Count > urlsInd)
						newRow.URLS = cells[urlsInd].Groups[0].Value;
					else if (urlsInd < 0 && cells.Count > 1)
						newRow.URLS = cells[1].Groups[0].Value;
					if (addInd > -1 && cells.Count > addInd)
						newRow.Address = cells[addInd].Groups[0].Value;
					rows.Add(newRow);
				}
            }
			else
            {
			    while (rawLine != null)
			    {
				    var cells = regex.Matches(rawLine);
				    if (cells.Count > 0)
				    {
					    var newRow = new CrawlErrorRow();
					    newRow.URL = cells[0].Groups[0].Value;
					    if (cells.Count > 1)
						    newRow.URLS = cells[1].Groups[0].Value;
					    rows.Add(newRow);
				    }
				    rawLine = streamReader.ReadLine();
			    }
			}
			// The reader passed in is closed here, so the caller must not use it afterwards.
			streamReader.Close();
			return rows;
        }
	}
}
