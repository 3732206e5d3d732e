/*
 * Reads a page of training events whose snake_case JSON keys map to PascalCase properties, with
 * dates parsed into DateTime. TrainingDay, TrainingMonth and TrainingTime have no attribute and no
 * [JsonIgnore], so JSON fills them only if keys with those names arrive.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace NordaVo.Models
{
    public class TrainingEventsResponse
    {
        [JsonProperty("events")]
        public List<TrainingEvent> TrainingEventsList { get; set; }

        [JsonProperty("total_pages")]
        public int TotalPages { get; set; }


    }

    public class TrainingEvent
    {
        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("start_date")]
        public DateTime StartDate { get; set; }

        [JsonProperty("end_date")]
        public DateTime EndDate { get; set; }

        [JsonProperty("timezone_abbr")]
        public string TimeZone { get; set; }

        /// <summary>
        /// The website key fills RegistrationUrl.
        /// </summary>
        [JsonProperty("website")]
        public string RegistrationUrl { get; set; }

        public string TrainingDay { get; set; }

        public string TrainingMonth { get; set; }

        public string TrainingTime { get; set; }
    }
}
