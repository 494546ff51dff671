/*
 * Expands a list of point codes into Codes. Tokens are separated by spaces or commas, not tabs,
 * and a token with a hyphen between two integers becomes the inclusive run of numbers, ascending
 * or descending. Example: "1-3, 7 5-4" gives 1, 2, 3, 7, 5, 4.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DTM.Services
{
    public class PointsEncoder
    {
        public List<string> Codes { get; private set; } = new List<string>();

        public void Encode(string input)
        {
            // Each call replaces the previous result, and null or blank input leaves Codes empty.
            Codes.Clear();

            if (string.IsNullOrWhiteSpace(input))
                return;

            // zamienienie przecinków na spacje i podział
            string[] tokens = input
                .Replace(',', ' ')
                .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var token in tokens)
            {
                if (token.Contains('-'))
                {
                    ProcessRange(token);
                }
                else
                {
                    Codes.Add(token);
                }
            }
        }

        private void ProcessRange(string rangeToken)
        {
            var parts = rangeToken.Split('-');
            // A token with more than one hyphen, such as "1-2-3", is dropped entirely.
            if (parts.Length != 2) return;

            if (int.TryParse(parts[0], out int start) && int.TryParse(parts[1], out int end))
            {
                if (start <= end)
                {
                    for (int i = start; i <= end; i++)
                        Codes.Add(i.ToString());
                }
                else
                {
                    for (int i = start; i >= end; i--)
                        Codes.Add(i.ToString());
                }
            }
            else
            {
                // "-5" splits into an empty part and a number, so it lands here and is kept as
                // written; "01-03" loses its leading zeros and yields 1, 2, 3.
                Codes.Add(rangeToken); // jeśli nie są liczbami, potraktuj jako zwykły kod
            }
        }
    }
}
