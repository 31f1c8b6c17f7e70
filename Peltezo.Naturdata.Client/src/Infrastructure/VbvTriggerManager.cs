/*
 * Turns the value selected for a reg definition into VBV visibility decisions. Each active rule
 * for a definition holds its criteria as integers separated by commas or semicolons. A rule with
 * Visible set matches when the selected value is in that list; one without it matches when the
 * value is absent. TriggerIfHasRule and TriggerInvisible publish the matching VBVIDs through the
 * event aggregator, while GetVBVRuleControlledByTheseDefRegWithSelectedValue returns them for
 * several definitions at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Domain.Metadata;
using log4net;
using Microsoft.Practices.Prism.Events;

namespace Peltezo.Naturdata.Client.Infrastructure
{
    public class VbvTriggerManager
    {
        private readonly IVisibleByValueRepository _repository;
        private readonly IEventAggregator _eventAggregator;

        public VbvTriggerManager(IVisibleByValueRepository repository, IEventAggregator eventAggregator)
        {
            if (repository == null)
            {
                throw new ArgumentNullException("repository");
            }

            if (eventAggregator == null)
            {
                throw new ArgumentNullException("eventAggregator");
            }
            _eventAggregator = eventAggregator;
            _repository = repository;
        }

        public void TriggerIfHasRule(int regIdentifier, int defRegSelectedIdentifier, bool subscriberShouldResetData, Guid? subActivityUniqueId = null)
        {
            var rules = _repository.GetActiveListByRegDefId(regIdentifier);
            if (rules.Count == 0)
            {
                return;
            }

            var visibles = new List<int>();
            var invisibles = new List<int>();

            // Example: Kriterie "3;5" with Visible true puts its VBVID in visibles for selection 5
            // and in invisibles for selection 4; with Visible false the two outcomes swap.
            foreach (var rule in rules)
            {
                var ids = Convert(rule.Kriterie);
                var isValid = rule.Visible
                                  ? ids.Contains(defRegSelectedIdentifier)
                                  : !ids.Contains(defRegSelectedIdentifier);
                if (isValid)
                {
                    visibles.Add(rule.VBVID);
                }
                else
                {
                    invisibles.Add(rule.VBVID);
                }

            }

            // The visible event is published whenever a rule matched. The invisible event is
            // published only when subscriberShouldResetData is true, and the same flag is passed
            // as TriggerFromUserInteraction on the visible event.
            if (visibles.Count > 0)
            {
                _eventAggregator.GetEvent<RegVbvVisibleTriggerEvent>().Publish(new RegVbvTriggerEventData { VBVID = visibles, TriggerFromUserInteraction = subscriberShouldResetData, SubActivityUniqueId = subActivityUniqueId });
            }

            if (subscriberShouldResetData && invisibles.Count > 0)
            {
                _eventAggregator.GetEvent<RegVbvInvisibleTriggerEvent>().Publish(new RegVbvTriggerEventData { VBVID = invisibles, SubActivityUniqueId = subActivityUniqueId });
            }
        }


        public void TriggerInvisible(int regIdentifier, int selectedCode)
        {
            var rules = _repository.GetActiveListByRegDefId(regIdentifier);
            if (rules.Count == 0)
            {
                return;
            }

            // Applies the same match test as TriggerIfHasRule and publishes the matching VBVIDs on
            // the invisible event, marked as coming from user interaction and from a def reg, with
            // no sub-activity id.
            var invisibleIds = rules.Select(rule => new { rule, ids = Convert(rule.Kriterie) })
                                .Where(a => a.rule.Visible ? a.ids.Contains(selectedCode) : !a.ids.Contains(selectedCode))
                                .Select(a => a.rule.VBVID)
                                .ToList();

            if (invisibleIds.Count > 0)
            {
                _eventAggregator.GetEvent<RegVbvInvisibleTriggerEvent>().Publish(new RegVbvTriggerEventData { VBVID = invisibleIds, TriggerFromUserInteraction = true, TriggerFromDefReg = true });
            }
        }

        public List<int> GetVBVRuleControlledByTheseDefRegWithSelectedValue(IEnumerable<KeyValuePair<int, int>> defRegWithSelectedValue)
        {
            var ids = new List<int>();

            // Key is the reg definition id and Value its selected value. Ids from all pairs are
            // merged, and duplicates are removed before the list is returned.
            foreach (var defReg in defRegWithSelectedValue)
            {
                var rules = _repository.GetActiveListByRegDefId(defReg.Key);
                if (rules.Count != 0)
                {
                    ids.AddRange(rules
                                     .Where(rule =>
                                                {
                                                    var kriteria = Convert(rule.Kriterie);
                                                    return rule.Visible ? kriteria.Contains(defReg.Value) : !kriteria.Contains(defReg.Value);
                                                })
                                     .Select(x => x.VBVID));

                }
            }

            return ids.Distinct().ToList();

        }

        private static List<int> Convert(string criteria)
        {
            // Null or blank criteria give an empty list, so a Visible rule never matches and a
            // rule without Visible always does.
            if (string.IsNullOrWhiteSpace(criteria))
            {
                return new List<int>();
            }
            // Empty tokens from doubled separators are dropped. int.Parse accepts surrounding
            // spaces but throws FormatException on any other non-numeric token.
            return criteria.Split(new[] { ",", ";" }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
        }
    }
}
