// The picker's bridge in the page. Each call navigates to a sentinel address under
// http://www.garvetro.com/Picker/, which the picker cancels in BeforeNavigate2 and answers itself.
var garvetroPicker = typeof garvetroPicker != "undefined" ? garvetroPicker : {
    baseUrl: "http://www.garvetro.com/Picker/",
    call: function (action) {
        window.location.href = this.baseUrl + action;
    },
    showContextMenu: function () {
        this.call("ShowContextMenu");
    },
    showHunterMenu: function () {
        this.call("ShowHunterMenu");
    },
    fetch: function (identifier) {
        this.call("Fetch?" + identifier);
    }
};
