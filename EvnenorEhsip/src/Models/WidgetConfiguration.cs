/*
 * Widget choices for a Site and Division, with one detail row per level and widget pair.
 */
using System.Collections.Generic;

namespace Evnenor.Ehsip.Models
{
    public class WidgetConfiguration
    {
        /// <summary>
        /// Byte-backed like Widget and numbered from 1, so a zero byte matches no kind.
        /// </summary>
        public enum WidgetKind : byte
        {
            Todo = 1,
            Project = 2,
            Incident = 3,
            Complaints = 4,
            Audit = 5,
            AIM = 6
        }
        /// <summary>
        /// Int-backed, so converting between it and the byte Level needs an explicit cast in either
        /// direction.
        /// </summary>
        public enum WidgetLevelKind
        {
            Site = 1,
            Division = 2,
            Corporate = 3,
            Executive = 4,
            All = 5
        }
        public Site Site { get; set; }
        public Division Division { get; set; }
        public List<WidgetConfigurationDetail> Details { get; set; }
    }

    public class WidgetConfigurationDetail
    {
        public byte? Level { get; set; }
        public string LevelName { get; set; }
        public byte? Widget { get; set; }
        public string Name { get; set; }
        public bool? IsSelected { get; set; }
    }
}
