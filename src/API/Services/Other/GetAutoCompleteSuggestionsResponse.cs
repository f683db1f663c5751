using System;
using eBay.Common.eBay.API.Support;

using eBay.Common.eBay.API.Services.Base;
using System.Text.RegularExpressions;
using eBay.Common.Shared.Logging;
using System.IO;
using System.Text;

using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace eBay.Common.eBay.API.Services.Other
{
	[DataContract]
	public class AutoCompleteSet
	{
		[DataMember(Name = "key")]
		public string Key;

		[DataMember(Name = "sug")]
		public string[] WordSuggestions;

		[DataMember(Name = "prd")]
		public string[][] ProductSuggestions;
	}

    public class GetAutoCompleteSuggestionsResponse : GenericResponse
    {
        public AutoCompleteSet Suggestions { get; set; }

		/// <summary>
		/// Returns true so that the raw script body reaches ReadDataFromStream, since it is not
		/// parsed as XML.
		/// </summary>
		internal override bool CanReadData()
		{
			return true;
		}

		internal override void ReadDataFromStream(StreamReader streamReader, String contentType)
		{
			String json = null;
			try
			{
				//Compliments of http://stackoverflow.com/questions/477986/c-sharp-regex-to-get-all-characters-between-two-characters.
				//Hack's aren't well documented so let me explain this regular expression quickly:
				//"\{\"sug\"" finds the '{' that marks the start of our json stream
				//"(?<Content>.*)\}" captures everything to the end '}' of our json stream.
				//"(?<HackKey>\},\".*\",)" finds the end of this request which looks like ..."KEY"},"CF2EKMVY5KL3Rk7z7HPsFK0",[["n",[["p","h"],["id","1_"],["fid",207270],["can","/html/"]]]]]];
				json = streamReader.ReadToEnd();
				if (ContentLength < 0)
				{
					ContentLength = json.Length;
				}


				// The match is greedy, so it runs from the first {"sug" up to the last } in the
				// whole body.
				var m = Regex.Match(json, "(?<Content>\\{\"sug\".*\\})");
				String contentMatch = m.Groups["Content"].Value;

				// When nothing matches, hackKey is empty, and finalKey works out to an empty
				// string with no exception.
				var m2 = Regex.Match(json, "(?<HackKey>\\s*\\},\\s*\".*\",)");
				String hackKey = m2.Groups["HackKey"].Value;
				//The second quote contains our key that we need to work with.
				String finalKey = hackKey.Substring(hackKey.IndexOf('"') + 1);
				//The last quote shows finalKey's ending.
				finalKey = finalKey.Substring(0, Math.Max(finalKey.IndexOf('"'), 0));

				DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(AutoCompleteSet));
				using (MemoryStream ms = new MemoryStream(UTF8Encoding.UTF8.GetBytes(contentMatch)))
				{
					this.Suggestions = serializer.ReadObject(ms) as AutoCompleteSet;
					// If ReadObject returns something that is not an AutoCompleteSet, Suggestions
					// is null, this line throws, and the catch block only logs it.
					this.Suggestions.Key = finalKey;
				}
			}
			catch {
				// Every failure is swallowed. Suggestions may then be null or may lack its Key.
				if (!String.IsNullOrEmpty(json))
				{
					LoggingManager.Instance.LogApi(LoggingLevel.Error, this, String.Format("failed to parse json: {0}", json));
				}
			}
		}
    }
}
