/*
 * Converts between BookName values and their "Book_"-prefixed names, and expands printer page
 * codes into lists of page numbers. GetBookType turns every malformed name into BookName.Unknown
 * instead of throwing, while GetPagesFromPrinterCode throws ParsingException on any field it
 * cannot read.
 */
using System;
using System.Collections.Generic;
using TalreLin.School.Core.Curriculum;

namespace TalreLin.School.Books
{
    public static class BookHelper
    {
        public static string GetBookName(BookName _book)
        {
            // For example BookName.Image becomes "Book_Image".
            return "Book_" + _book.ToString();
        }

        public static BookName GetBookType(string _name)
        {
            if (string.IsNullOrEmpty(_name))
            {
                return BookName.Unknown;
            }

            // The prefix is tested on a lowercased copy, so "BOOK_image" passes; Enum.Parse below
            // also ignores case.
            string bookNameLoweCase = _name.ToLowerInvariant();
            if (!bookNameLoweCase.StartsWith("book_"))
            {
                return BookName.Unknown;
            }

            // "Book_".Length is 5, the length of the prefix just checked, so this keeps the text
            // after the underscore; "Book_" alone leaves an empty string, which Enum.Parse rejects
            // and the catch turns into Unknown.
            string enumString = bookNameLoweCase.Substring("Book_".Length);

            try
            {
                // Enum.Parse also accepts a numeric string such as "3" and returns that number
                // cast to BookName.
                return (BookName)Enum.Parse(typeof(BookName), enumString, true);
            }
            catch(Exception)
            {
                return BookName.Unknown;
            }
        }

        /// <summary>
        /// The pages mentionned in the printer code can be "20–21"or "23"  or "9,30"  whatever..
        /// The ',' can also be '.' for some inexplicable reasons and sometimes #x is mentioned (x page number)
        /// or just x
        /// </summary>
        public static List<int> GetPagesFromPrinterCode(string _pagesFieldsConcat)
        {
            // Spaces are stripped and empty pieces dropped before splitting, so "20–21, 23" yields
            // the fields "20–21" and "23", and an empty input returns an empty list.
            List<int> pages = new List<int>();
            // splitting with the ',' or '.' separator
            string[] allFields = _pagesFieldsConcat.Replace(" ", "").Split(new char[] { ',', '.' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string pageField in allFields)
            {
                //for each line, searching for - or -
                string[] lineField = pageField.Split(new char[] { '-', '–' }, StringSplitOptions.RemoveEmptyEntries);
                // The hyphen and the en dash both split a range; empty pieces are dropped, so "5-"
                // reads as page 5, while "1-2-3" has three parts and throws.
                if (lineField.Length > 2)
                {
                    throw new ParsingException("Cannot parse page field: " + _pagesFieldsConcat + " too many - separator in one field!");
                }
                if (lineField.Length == 1)
                {
                    //simple extraction
                    try
                    {
                        pages.Add(int.Parse(lineField[0]));
                    }
                    catch (Exception)
                    {
                        throw new ParsingException("Cannot parse page field: " + _pagesFieldsConcat);
                    }
                }
                else
                {
                    int firstItem = 0;
                    int secondItem = 0;
                    try
                    {
                        firstItem = int.Parse(lineField[0]);
                        secondItem = int.Parse(lineField[1]);
                    }
                    catch (Exception)
                    {
                        throw new ParsingException("Cannot parse page field: " + _pagesFieldsConcat);
                    }

                    // The range ends are ordered first, so "9-7" adds 7, 8, 9 just as "7-9" does.
                    // Pages are appended in field order, with no sorting and no removal of
                    // duplicates.
                    int min = firstItem < secondItem ? firstItem : secondItem;
                    int max = firstItem < secondItem ? secondItem : firstItem;
                    firstItem = min;
                    secondItem = max;
                    for (int page = firstItem; page <= secondItem; page++)
                    {
                        pages.Add(page);
                    }
                }
            }
            return pages;
        }
    }
}
