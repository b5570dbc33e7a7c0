/*
 * Holds the settings for one enhancement request: verb, URL and payload templates, headers,
 * exchange dialect, a skip flag, and a map from result names to target columns. UpdateHeaders and
 * UpdateMap rebuild the headers and the result map wholesale. Clone gives a copy whose
 * dictionaries can be changed without touching the original.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.TextStore.Interface;
using DataPlus.Engine.DataEnhancement.Constant;
using DataPlus.Engine.DataEnhancement.EndPoint;

#pragma warning disable 1591

namespace DataPlus.Engine.DataEnhancement.Model
{
    public class EnhancementDescriptor : ICloneable
    {
        private Dialect _exchangeDialect;
        private bool _skipFilled;
        private string _requestVerb = string.Empty;
        private string _requestUrlTemplate = string.Empty;
        private readonly Dictionary<string, string>
            _requestHeaders = new Dictionary<string, string>();
        private string _requestPayloadTemplate = string.Empty;
        private readonly Dictionary<string, IDataColumn>
            _resultMap = new Dictionary<string, IDataColumn>();

        public EnhancementDescriptor()
        {
        }

        /// <summary>
        /// Each dictionary is copied into a new one, so headers and map entries are independent
        /// while the IDataColumn objects themselves are shared. Fields are copied directly, so the
        /// verb is not cleaned a second time.
        /// </summary>
        private EnhancementDescriptor(EnhancementDescriptor enhancementDescriptor)
        {
            _requestVerb = enhancementDescriptor._requestVerb;
            _requestUrlTemplate = enhancementDescriptor._requestUrlTemplate;
            _requestHeaders = new Dictionary<string, string>(enhancementDescriptor._requestHeaders);
            _requestPayloadTemplate = enhancementDescriptor._requestPayloadTemplate;
            _exchangeDialect = enhancementDescriptor._exchangeDialect;
            _skipFilled = enhancementDescriptor._skipFilled;
            _resultMap = new Dictionary<string, IDataColumn>(enhancementDescriptor._resultMap);
        }

        public string RequestVerb
        {
            get => _requestVerb;
            // Every assigned verb passes through EndPointHTTP.CleanRequestVerb before it is
            // stored.
            set => _requestVerb = EndPointHTTP.CleanRequestVerb(value);
        }

        public string RequestUrlTemplate
        {
            get => _requestUrlTemplate;
            set => _requestUrlTemplate = value;
        }

        public Dictionary<string, string> RequestHeaders => _requestHeaders;

        public string RequestPayloadTemplate
        {
            get => _requestPayloadTemplate;
            set => _requestPayloadTemplate = value;
        }

        public Dialect ExchangeDialect
        {
            get => _exchangeDialect;
            set => _exchangeDialect = value;
        }

        public bool SkipFilled
        {
            get => _skipFilled;
            set => _skipFilled = value;
        }

        public Dictionary<string, IDataColumn> ResultMap => _resultMap;

        /// <summary>
        /// Replaces all headers. Entries whose value is null or empty are dropped, so passing an
        /// empty value removes that header.
        /// </summary>
        public void UpdateHeaders(IDictionary<string, string> requestHeaders)
        {
            _requestHeaders.Clear();

            foreach (KeyValuePair<string, string> header in requestHeaders)
            {
                if (!string.IsNullOrEmpty(header.Value))
                {
                    _requestHeaders.Add(header.Key, header.Value);
                }
            }
        }

        /// <summary>
        /// Rebuilds the map from result names whose target column name exists in viewUpdate. Blank
        /// names and names that are not found are left out. For example, a pair of title and Name
        /// is kept only if viewUpdate has a column called Name.
        /// </summary>
        public void UpdateMap(ITextStore viewUpdate, IDictionary<string, string> resultMap)
        {
            _resultMap.Clear();

            int nColNdx;

            foreach (KeyValuePair<string, string> activeResult in resultMap)
            {
                if (!string.IsNullOrEmpty(activeResult.Value))
                {
                    nColNdx = viewUpdate.Columns.FindIndexByName(activeResult.Value);
                
                    if (nColNdx != -1)
                    {
                        _resultMap.Add(activeResult.Key, viewUpdate.Columns[nColNdx]);
                    }
                }
            }
        }

        public object Clone()
        {
            return new EnhancementDescriptor(this);
        }
    }
}
