/*
 * Holds the configuration for sending a message: the title and description shown on success, and a
 * list of message categories, each with its own list of subcategory strings.
 */
using System;
using System.Collections.Generic;
namespace NordaVo.Model
{
    public class NewBusinessConfiguration
    {
        public String SendMessageSuccessTitle { get; set; }
        public String SendMessageSuccessDescription { get; set; }
        public List<MessageCategory> MessageCategories { get; set; }
    }

    public class MessageCategory
    {
        public String Category { get; set; }
        public List<string> SubCategories { get; set; }
    }

}
