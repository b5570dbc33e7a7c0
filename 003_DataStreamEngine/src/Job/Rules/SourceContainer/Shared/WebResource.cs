/*
 * Holds one web resource entry for an HTTP source rule: a URL plus a source type. The collection
 * that holds it sets the owning element through SetOwner. Each property change reports the old
 * value to the root job element before the change, then asks the owner to re-check whether the
 * rule can execute.
 */
using DataStream.Engine.Job.Constant;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Interface;
using WelmeLio.Core.Common;
using System.Xml.Serialization;

namespace DataStream.Engine.Job.Rules.SourceContainer.Shared
{
  public class WebResource : NotificationObject, IJobRuleElement
  {
    #region Members

    private IJobRuleElement _ruleElement;
    private string _resourceURL;
    private SourceType _fileType;

    #endregion
    #region Constructors

    public WebResource()
    {
      // Setup initial object settings.

      _resourceURL = string.Empty;
      _fileType = SourceType.HTML;
    }
    // Private constructor used strictly to copy the
    // rule without copying the rule container.

    internal WebResource(IJobRuleElement ruleElement, WebResource ruleCopy)
    {
      // Setup copy settings.

      _ruleElement = ruleElement;
      // The copy takes the URL and type but binds to the element passed in, so it never points at
      // the source entry's owner.
      _resourceURL = ruleCopy.ResourceURL;
      _fileType = ruleCopy.FileType;
    }

    #endregion
    #region Properties

    public string ResourceURL
    {
      get => _resourceURL;
      // The refresh runs only when the value actually changed, and is skipped while no owner is
      // set.
      set { if (SetAndNotifyChanging(ref _resourceURL, value, nameof(ResourceURL), NotifyChange)) _ruleElement?.RefreshExecutable(); }
    }
    public SourceType FileType
    {
      get => _fileType;
      set { if (SetAndNotifyChanging(ref _fileType, value, nameof(FileType), NotifyChange)) _ruleElement?.RefreshExecutable(); }
    }

    #endregion
    #region IJobRuleElement

    [XmlIgnore]
    IJobRuleElement IJobRuleElement.Parent => _ruleElement;
    void IJobRuleElement.RefreshExecutable()
    {
      _ruleElement.RefreshExecutable();
    }

    #endregion
    #region Internal Methods

    internal void SetOwner(IJobRuleElement ruleElement)
    {
      // Save the rule location.

      _ruleElement = ruleElement;
    }

    #endregion
    #region Private Methods

    private void NotifyChange(string propertyName, object oldValue)
    {
      // Send on the property change notifications
      // to any listeners.

      _ruleElement.GetRootElement()?.OnValueChanging(this, propertyName, oldValue);
    }

    #endregion

  }
}
