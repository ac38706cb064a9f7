using System;
using Core.Debugging;
using UnityEngine;
using UnityEngine.UI;

namespace Core.Utils
{
    internal static class TextExtensions
    {
        /// <summary>
        /// For an Arabic locale while playing, this rebuilds the text into lines no longer than the
        /// label's first line, taking words from the end. Otherwise the text is assigned unchanged.
        /// </summary>
        public static void ArabicLeftCarriageReturn(this Text obj, string text)
        {
			bool isArabic=false;
			if (!string.IsNullOrEmpty (text)) {
				if (Application.isPlaying) {
					if(MonoSingleton<DeviceSettingsManager>.Instance.Settings.GetLanguageCode().StartsWith("ar"))
						isArabic=true;
				}
			}

			if(isArabic)
			{
				
				string[] words = text.Split(' ');

                int currWord = words.Length-1;
				int lineLength = 0;			
				int lineTruncation = text.Length;
				string newText = string.Empty;
				
				RectTransform rTransform = (RectTransform)obj.transform;
				TextGenerationSettings settings = obj.GetGenerationSettings (rTransform.rect.size);
				obj.cachedTextGeneratorForLayout.Populate(text,settings);

				if(obj.cachedTextGeneratorForLayout.lines.Count>1)
				{
					lineLength = obj.cachedTextGeneratorForLayout.lines[1].startCharIdx-4; //Subtract 4 to account for the enlargment of some letters in Arabic font
				}
				else
				{
					// The text fits on one line, so no break will be made.
					lineLength = lineTruncation;
				}
				
				int internalLength = 0;
				// Example: "aa bb cc" with lineLength 5 becomes " bb cc\naa".
				for (int i = currWord; i >= 0; i--)
				{
					if(internalLength > 0 && internalLength + words[i].Length > lineLength)
					{

                        // Math.Max keeps the Substring start from going negative.
                        lineTruncation = Math.Max(lineTruncation - internalLength, 0);
						string cutText=text.Substring(lineTruncation,internalLength);
						cutText.TrimEnd();
						newText += (cutText+'\n');
						internalLength = words[i].Length+1; // Reset to now include new space ending for first word
					}
					else
					{
						internalLength = Math.Min(internalLength+words[i].Length+1,text.Length); //Internal length should not get longer than the total text length
					}
				}
				newText += text.Substring(0, internalLength).TrimEnd();
				

				obj.text = newText;
			
			}//end if language arabic
            else
            {
                obj.text=text;
            }
        }
    }
}
