/*
 * Stores the time-scheduled page configs for all activities and answers page questions for one
 * activity at a time. Every query first filters the full list by activityId. The current page
 * compares start dates with the pitaya service's nowDate, and GetNextPageConfig combines the
 * current and maximum pages to choose one config.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;
namespace TorreDor
{
    public class EventTimeConfigList: IEventTimeConfigList
    {
        public List<EventTimeItemConfig> TotalCollectItemDatas 
        {
            get;
            private set;
        }

        public EventTimeConfigList()
        {
            TotalCollectItemDatas = new List<EventTimeItemConfig>();
        }
            
        /// <summary>
        /// Returns a new list in the stored order, which is empty when the activity has no configs.
        /// </summary>
        public List<EventTimeItemConfig> GetConfigListByActivityId(int activityId)
        {
            List<EventTimeItemConfig> selectedDatas = new List<EventTimeItemConfig>();
            foreach (var item in TotalCollectItemDatas)
            {
                if (item.activityId == activityId)
                {
                    selectedDatas.Add(item);
                }
            }
            return selectedDatas;
        }

        /// <summary>
        /// Returns the highest page whose start_date is at or before nowDate, or -1 when no page
        /// has started. For example, pages 1 and 2 with only page 1 started give 1.
        /// </summary>
        public int GetCurrentPage(int activityId)
        {
            List<EventTimeItemConfig> selectedDatas = GetConfigListByActivityId(activityId);
            int resultPage = -1;

            foreach (var item in selectedDatas)
            {
                if (item.start_date <= ModelInstance.Instance.pitayaService.nowDate)
                {
                    if (resultPage < item.page)
                    {
                        resultPage = item.page;
                    }
                }
            }
            return resultPage;
        }

        /// <summary>
        /// Returns the highest page number, or 0 when the activity has no configs or only pages at
        /// or below 0.
        /// </summary>
        public int GetMaxPage(int activityId)
        {
            List<EventTimeItemConfig> selectedDatas = GetConfigListByActivityId(activityId);
            int resultPage = 0;
            foreach (var item in selectedDatas)
            {
                if (resultPage < item.page)
                {
                    resultPage = item.page;
                }
            }
            return resultPage;
        }

        /// <summary>
        /// Steps one page past the current page, but never beyond the maximum. With pages 1 to 3:
        /// current 1 gives page 2, current 3 stays at 3 and returns page 3's config, and no started
        /// page (-1) gives 0, which returns null unless a page-0 config exists. When several
        /// configs share the chosen page, the last one in the list wins.
        /// </summary>
        public EventTimeItemConfig GetNextPageConfig(int activityId)
        {
            List<EventTimeItemConfig> selectedDatas = GetConfigListByActivityId(activityId);
            EventTimeItemConfig resultConfig = null;
            int currentPage = GetCurrentPage(activityId);
            int maxPage = GetMaxPage(activityId);
            int nextPage = currentPage;
            if (currentPage < maxPage)
            {
                nextPage = currentPage + 1;
            }
            foreach (var item in selectedDatas)
            {
                if (item.page == nextPage)
                {
                    resultConfig = item;
                }
            }
            return resultConfig;
        }

        /// <summary>
        /// Clears the list before refilling it, so configs never accumulate across updates.
        /// </summary>
        public void Update(JSONNode data)
        {
            TotalCollectItemDatas.Clear();
            foreach (JSONNode item in data.GetCollection("content"))
            {
                EventTimeItemConfig eventItemConfig = new EventTimeItemConfig();
                eventItemConfig.Update(item);
                TotalCollectItemDatas.Add(eventItemConfig);
            }
        }
    }
}
