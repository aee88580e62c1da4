using System.Drawing;
using System.Resources;

namespace ZenlaNia.Garvetro.Shell.Properties
{
	/// <summary>
	/// The Shell's images and icons (Resources.resx), read by name. They are small blank placeholders (Blank.png, Blank.ico):
	/// the program's artwork is not part of the sources.
	/// </summary>
	internal static class Resources
	{
		static ResourceManager _resourceManager;

		/// <summary>
		/// Created on first use. The base name must match the namespace and file name of the
		/// embedded resources.
		/// </summary>
		internal static ResourceManager ResourceManager => _resourceManager ??= new ResourceManager("ZenlaNia.Garvetro.Shell.Properties.Resources", typeof(Resources).Assembly);

		/// <summary>
		/// Each name is a key in Resources.resx and must match it exactly; GetObject returns null
		/// for an unknown key, so a renamed key makes the property null instead of failing here.
		/// </summary>
		internal static Bitmap Add => (Bitmap)ResourceManager.GetObject("Add");
		/// <summary>
		/// Icons are stored as Icon, not Bitmap; an entry stored as another type makes the cast
		/// throw InvalidCastException.
		/// </summary>
		internal static Icon App3 => (Icon)ResourceManager.GetObject("App3");
		internal static Bitmap ArrowBlueDown => (Bitmap)ResourceManager.GetObject("ArrowBlueDown");
		internal static Bitmap ArrowBlueLeft => (Bitmap)ResourceManager.GetObject("ArrowBlueLeft");
		internal static Bitmap ArrowBlueRight => (Bitmap)ResourceManager.GetObject("ArrowBlueRight");
		internal static Bitmap ArrowBlueUp => (Bitmap)ResourceManager.GetObject("ArrowBlueUp");
		internal static Bitmap Attachment => (Bitmap)ResourceManager.GetObject("Attachment");
		internal static Bitmap CancelSelection => (Bitmap)ResourceManager.GetObject("CancelSelection");
		internal static Bitmap Category => (Bitmap)ResourceManager.GetObject("Category");
		internal static Bitmap CategoryAdd => (Bitmap)ResourceManager.GetObject("CategoryAdd");
		internal static Bitmap CategoryDelete => (Bitmap)ResourceManager.GetObject("CategoryDelete");
		internal static Bitmap Cite => (Bitmap)ResourceManager.GetObject("Cite");
		internal static Bitmap Cloud => (Bitmap)ResourceManager.GetObject("Cloud");
		internal static Bitmap CloudStateDeleting => (Bitmap)ResourceManager.GetObject("CloudStateDeleting");
		internal static Bitmap CloudStateEditing => (Bitmap)ResourceManager.GetObject("CloudStateEditing");
		internal static Bitmap CloudStateError => (Bitmap)ResourceManager.GetObject("CloudStateError");
		internal static Bitmap CloudStateExisting => (Bitmap)ResourceManager.GetObject("CloudStateExisting");
		internal static Bitmap CloudStateNew => (Bitmap)ResourceManager.GetObject("CloudStateNew");
		internal static Bitmap CloudStateWaiting => (Bitmap)ResourceManager.GetObject("CloudStateWaiting");
		internal static Bitmap CloudUp => (Bitmap)ResourceManager.GetObject("CloudUp");
		internal static Bitmap ColumnsAddRemove => (Bitmap)ResourceManager.GetObject("ColumnsAddRemove");
		internal static Bitmap ComponentPart => (Bitmap)ResourceManager.GetObject("ComponentPart");
		internal static Bitmap ComponentPartParentReference => (Bitmap)ResourceManager.GetObject("ComponentPartParentReference");
		internal static Bitmap ComponentPartWithActiveFilter => (Bitmap)ResourceManager.GetObject("ComponentPartWithActiveFilter");
		internal static Bitmap ComponentPartWithActiveFilterParentReference => (Bitmap)ResourceManager.GetObject("ComponentPartWithActiveFilterParentReference");
		internal static Bitmap ComponentPartWithDeactivatedFilter => (Bitmap)ResourceManager.GetObject("ComponentPartWithDeactivatedFilter");
		internal static Bitmap ComponentPartWithDeactivatedFilterParentReference => (Bitmap)ResourceManager.GetObject("ComponentPartWithDeactivatedFilterParentReference");
		internal static Bitmap Copy => (Bitmap)ResourceManager.GetObject("Copy");
		internal static Bitmap Cut => (Bitmap)ResourceManager.GetObject("Cut");
		internal static Bitmap Delete => (Bitmap)ResourceManager.GetObject("Delete");
		internal static Bitmap Done => (Bitmap)ResourceManager.GetObject("Done");
		internal static Bitmap Empty => (Bitmap)ResourceManager.GetObject("Empty");
		internal static Bitmap EntityLinkActive => (Bitmap)ResourceManager.GetObject("EntityLinkActive");
		internal static Bitmap EntityLinkRelationTypeNegative => (Bitmap)ResourceManager.GetObject("EntityLinkRelationTypeNegative");
		internal static Bitmap EntityLinkRelationTypeNeutral => (Bitmap)ResourceManager.GetObject("EntityLinkRelationTypeNeutral");
		internal static Bitmap EntityLinkRelationTypePositive => (Bitmap)ResourceManager.GetObject("EntityLinkRelationTypePositive");
		internal static Bitmap EntityLinkRelationTypeSomewhatNegative => (Bitmap)ResourceManager.GetObject("EntityLinkRelationTypeSomewhatNegative");
		internal static Bitmap EntityLinkRelationTypeSomewhatPositive => (Bitmap)ResourceManager.GetObject("EntityLinkRelationTypeSomewhatPositive");
		internal static Bitmap Error => (Bitmap)ResourceManager.GetObject("Error");
		internal static Bitmap Excel => (Bitmap)ResourceManager.GetObject("Excel");
		internal static Bitmap FAQ => (Bitmap)ResourceManager.GetObject("FAQ");
		internal static Bitmap FieldElement => (Bitmap)ResourceManager.GetObject("FieldElement");
		internal static Bitmap FindFullText => (Bitmap)ResourceManager.GetObject("FindFullText");
		internal static Bitmap Folder => (Bitmap)ResourceManager.GetObject("Folder");
		internal static Bitmap GarvetroLogo => (Bitmap)ResourceManager.GetObject("GarvetroLogo");
		/// <summary>
		/// Read as an Icon, like App3.
		/// </summary>
		internal static Icon GarvetroProgramIcon => (Icon)ResourceManager.GetObject("GarvetroProgramIcon");
		internal static Bitmap GarvetroUpdate => (Bitmap)ResourceManager.GetObject("GarvetroUpdate");
		internal static Bitmap Gear => (Bitmap)ResourceManager.GetObject("Gear");
		internal static Bitmap Gear9 => (Bitmap)ResourceManager.GetObject("Gear9");
		internal static Bitmap Gear9Deactivated => (Bitmap)ResourceManager.GetObject("Gear9Deactivated");
		internal static Bitmap GearDeactivated => (Bitmap)ResourceManager.GetObject("GearDeactivated");
		internal static Bitmap Group => (Bitmap)ResourceManager.GetObject("Group");
		internal static Bitmap GroupAdd => (Bitmap)ResourceManager.GetObject("GroupAdd");
		internal static Bitmap GroupBox => (Bitmap)ResourceManager.GetObject("GroupBox");
		internal static Bitmap GroupDelete => (Bitmap)ResourceManager.GetObject("GroupDelete");
		internal static Bitmap InsertFootnote => (Bitmap)ResourceManager.GetObject("InsertFootnote");
		internal static Bitmap InsertPlaceholder => (Bitmap)ResourceManager.GetObject("InsertPlaceholder");
		internal static Bitmap Keyword => (Bitmap)ResourceManager.GetObject("Keyword");
		internal static Bitmap KeywordAdd => (Bitmap)ResourceManager.GetObject("KeywordAdd");
		internal static Bitmap KeywordDelete => (Bitmap)ResourceManager.GetObject("KeywordDelete");
		internal static Bitmap KnowledgeItem => (Bitmap)ResourceManager.GetObject("KnowledgeItem");
		internal static Bitmap Label1 => (Bitmap)ResourceManager.GetObject("Label1");
		internal static Bitmap Label1White => (Bitmap)ResourceManager.GetObject("Label1White");
		internal static Bitmap Label2 => (Bitmap)ResourceManager.GetObject("Label2");
		internal static Bitmap Label2White => (Bitmap)ResourceManager.GetObject("Label2White");
		internal static Bitmap Library => (Bitmap)ResourceManager.GetObject("Library");
		internal static Bitmap Location => (Bitmap)ResourceManager.GetObject("Location");
		internal static Bitmap LocationInternet => (Bitmap)ResourceManager.GetObject("LocationInternet");
		internal static Bitmap LocationLocalFile => (Bitmap)ResourceManager.GetObject("LocationLocalFile");
		internal static Bitmap LocationPrivateCollection => (Bitmap)ResourceManager.GetObject("LocationPrivateCollection");
		internal static Bitmap LocationPrivateCollectionAdd => (Bitmap)ResourceManager.GetObject("LocationPrivateCollectionAdd");
		internal static Bitmap Manual => (Bitmap)ResourceManager.GetObject("Manual");
		internal static Bitmap OnlineSearchCancelled => (Bitmap)ResourceManager.GetObject("OnlineSearchCancelled");
		internal static Bitmap OnlineSearchCancelledRed => (Bitmap)ResourceManager.GetObject("OnlineSearchCancelledRed");
		internal static Bitmap OnlineSearchFailure => (Bitmap)ResourceManager.GetObject("OnlineSearchFailure");
		internal static Bitmap Open => (Bitmap)ResourceManager.GetObject("Open");
		internal static Bitmap Paste => (Bitmap)ResourceManager.GetObject("Paste");
		internal static Bitmap Periodical => (Bitmap)ResourceManager.GetObject("Periodical");
		internal static Bitmap Person => (Bitmap)ResourceManager.GetObject("Person");
		internal static Bitmap PersonNeutral => (Bitmap)ResourceManager.GetObject("PersonNeutral");
		internal static Bitmap PersonSexUnknown => (Bitmap)ResourceManager.GetObject("PersonSexUnknown");
		internal static Bitmap Print => (Bitmap)ResourceManager.GetObject("Print");
		internal static Bitmap ProjectTask => (Bitmap)ResourceManager.GetObject("ProjectTask");
		internal static Bitmap Publisher => (Bitmap)ResourceManager.GetObject("Publisher");
		internal static Bitmap QuotationComment => (Bitmap)ResourceManager.GetObject("QuotationComment");
		internal static Bitmap QuotationFile => (Bitmap)ResourceManager.GetObject("QuotationFile");
		internal static Bitmap QuotationIndirect => (Bitmap)ResourceManager.GetObject("QuotationIndirect");
		internal static Bitmap QuotationQuickReference => (Bitmap)ResourceManager.GetObject("QuotationQuickReference");
		internal static Bitmap QuotationSummary => (Bitmap)ResourceManager.GetObject("QuotationSummary");
		internal static Bitmap QuotationText => (Bitmap)ResourceManager.GetObject("QuotationText");
		internal static Bitmap RatingOneStar12px => (Bitmap)ResourceManager.GetObject("RatingOneStar12px");
		internal static Bitmap ReferenceTask => (Bitmap)ResourceManager.GetObject("ReferenceTask");
		internal static Bitmap ReferenceTaskAdd => (Bitmap)ResourceManager.GetObject("ReferenceTaskAdd");
		internal static Bitmap References => (Bitmap)ResourceManager.GetObject("References");
		internal static Bitmap Refresh => (Bitmap)ResourceManager.GetObject("Refresh");
		internal static Bitmap RtfDocument => (Bitmap)ResourceManager.GetObject("RtfDocument");
		internal static Bitmap RuleSetBibliography => (Bitmap)ResourceManager.GetObject("RuleSetBibliography");
		internal static Bitmap SaveBibliography => (Bitmap)ResourceManager.GetObject("SaveBibliography");
		internal static Bitmap SearchMagnifier => (Bitmap)ResourceManager.GetObject("SearchMagnifier");
		internal static Bitmap SeriesTitle => (Bitmap)ResourceManager.GetObject("SeriesTitle");
		internal static Bitmap SortAscending => (Bitmap)ResourceManager.GetObject("SortAscending");
		internal static Bitmap StopLoading => (Bitmap)ResourceManager.GetObject("StopLoading");
		internal static Bitmap Subheading => (Bitmap)ResourceManager.GetObject("Subheading");
		internal static Bitmap Support => (Bitmap)ResourceManager.GetObject("Support");
		internal static Bitmap TaskItem => (Bitmap)ResourceManager.GetObject("TaskItem");
		internal static Bitmap ThoughtFile => (Bitmap)ResourceManager.GetObject("ThoughtFile");
		internal static Bitmap ThoughtTextOn => (Bitmap)ResourceManager.GetObject("ThoughtTextOn");
		internal static Bitmap WindowsExclamation => (Bitmap)ResourceManager.GetObject("WindowsExclamation");
		internal static Bitmap Word => (Bitmap)ResourceManager.GetObject("Word");
		internal static Bitmap Workspace_ReferenceEditor16White_NoBorder => (Bitmap)ResourceManager.GetObject("Workspace_ReferenceEditor16White_NoBorder");
		internal static Bitmap Writer => (Bitmap)ResourceManager.GetObject("Writer");
	}
}
