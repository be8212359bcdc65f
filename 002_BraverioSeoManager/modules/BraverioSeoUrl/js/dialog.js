// The dialog the admin screens open (e.g. the member browser): a popup window of the given size.
// The page in it hands its result back by calling the opener's callback itself.
var EPi = window.EPi || {};
EPi.CreateDialog = function (url, callbackMethod, callbackMethodArguments, dialogArguments, features, opener) {
    var size = features || {};
    var dialog = (opener || window).open(url, "_blank", "width=" + (size.width || 580) + ",height=" + (size.height || 600) + ",resizable=yes,scrollbars=yes");
    if (!dialog) {
        throw new Error("Popups are blocked");
    }
    return dialog;
};
