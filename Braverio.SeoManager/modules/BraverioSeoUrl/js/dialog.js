// The dialog the admin screens open (e.g. the member browser): a popup window of the given size.
// The page in it hands its result back by calling the opener's callback itself.
// On the settings screen, "Edit settings" shows the edit form in place of the read-only table, and a
// section tab ("#/tableview", ...) shows its section and marks itself selected.
var EPi = window.EPi || {};
EPi.CreateDialog = function (url, callbackMethod, callbackMethodArguments, dialogArguments, features, opener) {
    var size = features || {};
    var dialog = (opener || window).open(url, "_blank", "width=" + (size.width || 580) + ",height=" + (size.height || 600) + ",resizable=yes,scrollbars=yes");
    if (!dialog) {
        throw new Error("Popups are blocked");
    }
    return dialog;
};

$(function () {
    $("#edit-settings").on("click", function (e) {
        e.preventDefault();
        $("#tblSettingsView").addClass("hidden");
        $("#tblSettingsEdit").removeClass("hidden");
    });
    var tabs = $("#tabs a[href^='#/']");
    function show(hash) {
        var link = tabs.filter("[href='" + hash + "']");
        if (!link.length) link = tabs.first();
        tabs.parent().removeClass("selected");
        link.parent().addClass("selected");
        tabs.each(function () { $("#" + this.getAttribute("href").substring(2)).toggle(this === link[0]); });
    }
    if (tabs.length) {
        $(window).on("hashchange", function () { show(location.hash); });
        show(location.hash);
    }
});
